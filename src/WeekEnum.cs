using System;

namespace ActShortcuter
{
    /// <summary>
    /// 定期実行の曜日指定
    /// Day of a weekly PeriodicExecution holds these bits, packed by SetBackWindow.checkBox_Click
    /// from checkBox (Sunday = 1) to checkBox6 (Saturday = 64). The timers look for today's
    /// DayOfWeek name in the enum's text, so each member is named as in DayOfWeek.
    /// </summary>
    [Flags]
    internal enum WeekEnum
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
}
