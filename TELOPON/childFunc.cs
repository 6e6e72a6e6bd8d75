/*
 * States of the scroll line; timer1 holds rotation during Scroll.
 */
using System.Windows.Forms;

public enum ScrollDispStat
{
    Idle = 0,
    Const,
    Scroll,
    ScrollEnd
}
