/*
 * Reads the reboot time from the "AutoReboot" section of the given settings file into a private
 * field. init returns true once the read finishes and false if it throws.
 */
namespace TELOPON
{
    using OBJECT_EDITOR;

    class DispAutoRebootInfo //自動再起動情報クラス
    {
        private string rebootTime;				//再起動時刻取得値保存変数

        //自動再起動情報クラスの初期化メソッド
        public bool init(DispIniFile initSetFile)
        {
            bool bInit = false;

            //エラー発生時の例外処理
            try
            {
                //initset.iniから再起動時刻を取得する
                rebootTime = initSetFile.GetPrivateProfileString("AutoReboot", "RebootTime");

                bInit = true;
            }
            catch
            {
            }

            return bInit;
        }
    }
}
