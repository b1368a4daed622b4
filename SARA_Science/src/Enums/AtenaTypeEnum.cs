/*
 * Lists three program kinds; each description names a Win32 and an x64 variant, separated by a
 * comma.
 */
using System.ComponentModel;

namespace SARA_Science.Enums
{
    public enum AtenaTypeEnum
    {
        [Description("AtenaConsole Win32,"+"AtenaConsole x64")]
        AtenaConsole,
        [Description("AtenaWin Win32," + "AtenaWin x64")]
        AtenaWin,
        [Description("AtenaStudio Win32," + "AtenaStudio x64")]
        AtenaStudio
    }
}
