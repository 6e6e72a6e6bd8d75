/*
 * winmm.dll の代用品（スタブ）: Windows 以外では winmm.dll が無いため、Module1 (DispTimer.cs) が
 * DllImport で呼び出す5つの関数だけを POSIX スレッドで実装する。
 * TELOPON のビルドで gcc により libwinmm.so として TELOPON.exe の横に作られ、Mono が読み込む。
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

typedef void (*TimerProc)(intptr_t uID, int uMsg, int dwUser, int dw1, int dw2);

typedef struct Timer
{
    intptr_t id;
    int delay;
    TimerProc proc;
    int user;
    struct Timer *next;
} Timer;

typedef struct
{
    unsigned int wPeriodMin;
    unsigned int wPeriodMax;
} TIMECAPS;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Timer *pending = NULL;   /* 呼び出し待ちのタイマ */
static intptr_t lastId = 0;

/* 呼び出し待ちのタイマから id を外す。外せた場合は 1 を返す */
static int take(intptr_t id)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    for (Timer **p = &pending; *p != NULL; p = &(*p)->next)
    {
        if ((*p)->id == id)
        {
            *p = (*p)->next;
            found = 1;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return found;
}

/* 指定時間待ってから、止められていなければコールバックを呼ぶ */
static void *run(void *arg)
{
    Timer *t = arg;
    struct timespec ts = { t->delay / 1000, (long)(t->delay % 1000) * 1000000L };

    nanosleep(&ts, NULL);
    if (take(t->id))
    {
        t->proc(t->id, 0, t->user, 0, 0);
    }
    free(t);
    return NULL;
}

/* 一回だけのタイマを設定し、そのIDをすぐに返す */
intptr_t timeSetEvent(int uDelay, int uResolution, TimerProc lpFunction, int dwUser, int fuEvent)
{
    pthread_t thread;
    intptr_t id;
    Timer *t = malloc(sizeof(Timer));

    t->delay = uDelay;
    t->proc = lpFunction;
    t->user = dwUser;

    pthread_mutex_lock(&lock);
    t->id = id = ++lastId;
    t->next = pending;
    pending = t;
    pthread_mutex_unlock(&lock);

    pthread_create(&thread, NULL, run, t);
    pthread_detach(thread);
    return id;
}

/* タイマを止める（そのIDのコールバックは呼ばれない） */
int timeKillEvent(intptr_t uID)
{
    return take(uID) ? 0 : 97;  /* 97: MMSYSERR_INVALPARAM */
}

int timeBeginPeriod(int uPeriod)
{
    return 0;
}

int timeEndPeriod(int uPeriod)
{
    return 0;
}

int timeGetDevCaps(TIMECAPS *lpTimeCaps, int uSize)
{
    lpTimeCaps->wPeriodMin = 1;
    lpTimeCaps->wPeriodMax = 1000000;
    return 0;
}
