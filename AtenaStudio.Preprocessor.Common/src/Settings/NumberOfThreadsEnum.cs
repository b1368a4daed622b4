/*
 * Thread-count choices whose Display names give the count as text.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing number of threads used for multilevel parallelization
    /// </summary>
    public enum NumberOfThreadsEnum
    {
        /// <summary>
        /// The values run from 0 to 12 and differ from the counts they show: Minus4 is 0, One is 4,
        /// Eight is 11 and All is 12.
        /// </summary>
        [Display(Name = "-4")] Minus4,
        [Display(Name = "-3")] Minus3,
        [Display(Name = "-2")] Minus2,
        [Display(Name = "-1")] Minus1,
        [Display(Name = "1")] One,
        [Display(Name = "2")] Two,
        [Display(Name = "3")] Three,
        [Display(Name = "4")] Four,
        [Display(Name = "5")] Five,
        [Display(Name = "6")] Six,
        [Display(Name = "7")] Seven,
        [Display(Name = "8")] Eight,
        [Display(Name = "All")] All
    }
}
