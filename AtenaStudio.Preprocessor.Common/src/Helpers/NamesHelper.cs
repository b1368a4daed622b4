/*
 * Builds a unique name by suffixing the root with a counter one higher than the highest number
 * already used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Helpers
{
  public static class NamesHelper
  {
    #region Public Methods
    public static string GetSuitableName(string root, IEnumerable<string> names)
    {
      var numb = GetMaxUsedNumber(root, names) + 1;
      return numb > 1 ? root + " (" + numb.ToString() + ")" : root;
    }

    public static int GetMaxUsedNumber(string root, IEnumerable<string> names)
    {
      int maxNumber = 0;

      // Names starting with root give their parsed suffix or 0, and if all are 0 their count is
      // used. For example, root Beam with {Beam, Beam (2)} gives 2 and so Beam (3), while {Beam}
      // alone gives Beam (2).
      var nums = names.Where(name => name.StartsWith(root)).
                      Select(name => int.TryParse(name.Substring(root.Length).Replace("(", "").Replace(")", ""), out int n) ? n : 0).ToArray();
      if (nums.Length > 0)
      {
        maxNumber = nums.Max();

        if (maxNumber == 0)
        {
          maxNumber = nums.Length;
        }
      }

      return maxNumber;
    }
    #endregion
  }
}
