/*
 * Checks whether the running program's per-user configuration can be parsed. If parsing fails and
 * the offending file exists, it deletes that file so the next start can generate a fresh one. The
 * outcome is reported through the return value and the out message.
 */
using System.Configuration;
using System.IO;

namespace AtenaStudio.Common.Helpers
{
    public static class AppHelper
    {
        public static bool CheckUserConfig(out string errorMessage)
        {
            errorMessage = null;
            try
            {
                // The returned object is never used; opening the roaming-and-local user
                // configuration only serves to trigger parsing of user.config.
                Configuration config = ConfigurationManager.OpenExeConfiguration(
                                                ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException e)
            {
                string filePath = e.Filename;
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    errorMessage = "Settings in \"user.config\" was corrupted and have been reset.\nRestart the application to generate a new settings file.";
                    return false;
                }
            }
            // Also reached when parsing failed but the named file is not on disk; the failure is
            // then swallowed and true is returned with a null message.
            return true;
        }
    }
}
