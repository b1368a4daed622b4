/*
 * Imports a 2D model file. It reads the header and the top object stream, calls Add on each macro
 * element and each bar reinforcement, then turns the list of calculation steps into intervals of
 * one static task. Runs of consecutive steps with the same load cases, parameters index and
 * coefficient are merged into a single interval. Load cases and parameters are found by position
 * in the data center, so those collections must already hold the imported entries.
 */
using System.Linq;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class cc2
	{
		/// <summary>
		/// The field is static, so each call to Read replaces the header kept by the previous call.
		/// </summary>
		private static TFineHeader FineHeader;

		public static bool Read(FineBinaryReader ar, string inputFilename)
		{
			FineHeader = new TFineHeader();
			FineHeader.Read(ar);
			TFineObjectStream tFineObjectStream = new TFineObjectStream();
			tFineObjectStream.Read(ar, true);
			// Macro elements and reinforcements are added before the steps are turned into
			// intervals.
			for (int i = 0; i < tFineObjectStream.ATData.tp_makroprvky.PDCollection.FCount; i++)
			{
				tFineObjectStream.ATData.tp_makroprvky.PDCollection.FItems[i].ATMakroprvek.Add();
			}
			for (int j = 0; j < tFineObjectStream.ATData.tp_vyztuze.PDCollection.FCount; j++)
			{
				tFineObjectStream.ATData.tp_vyztuze.PDCollection.FItems[j].ATPrutovaVyztuz.Add();
			}
			AmTaskStatic amTaskStatic = new AmTaskStatic();
			amTaskStatic.Description = "Static task";
			bool closesInterval = false;
			int mergedStepCount = 1;
			int intervalNumber = 1;
			TPDCollection pDCollection = tFineObjectStream.ATData.vyp_kroky.PDCollection;
			TFineObjectStream[] fItems = pDCollection.FItems;
			int stepCount = (int)pDCollection.FCount;
			for (int k = 0; k < stepCount; k++)
			{
				TATVypKrok aTVypKrok = fItems[k].ATVypKrok;
				TLongintList loadCaseIndices = aTVypKrok.ch_zatstavy.LongintList;
				// A step closes the current interval when the next step differs in load cases,
				// parameters index or coefficient; the last step always closes one.
				if (k + 1 < stepCount)
				{
					TATVypKrok nextATVypKrok = fItems[k + 1].ATVypKrok;
					closesInterval = !aTVypKrok.CompareA2Load(nextATVypKrok.ch_zatstavy.LongintList);
					closesInterval |= aTVypKrok.vy_parametry != nextATVypKrok.vy_parametry;
					closesInterval |= aTVypKrok.ch_koeficient != nextATVypKrok.ch_koeficient;
				}
				else
				{
					closesInterval = true;
				}
				if (closesInterval)
				{
					AmInterval amInterval = new AmInterval(amTaskStatic, intervalNumber++);
					// mergedStepCount counts the steps merged into this interval. For example, three equal
					// steps give NumberOfSteps 3 and a multiplier of 3 times the coefficient.
					amInterval.NumberOfSteps = mergedStepCount;
					amInterval.SavingMode = SavingMode.SaveLastOne;
					// Each load case index is a zero-based position in AmLoadCases; ElementAt
					// throws if the index is out of range.
					for (int i2 = 0; i2 < loadCaseIndices.FCount; i2++)
					{
						AmLoadCase loadCase = DataCenter.Instance.AmLoadCases.ElementAt(loadCaseIndices.FItems[i2]);
						AmIntervalLoadCase intervalLoadCase = new AmIntervalLoadCase(amInterval, loadCase);
						amInterval.IntervalLoadCases.Add(intervalLoadCase);
					}
					// Every body-force load case is added to every interval, in addition to the
					// load cases listed for the step.
					foreach (AmLoadCase item in from p in DataCenter.Instance.AmLoadCases
						where p.LoadType == LoadType.BodyForce
						select p)
					{
						AmIntervalLoadCase bodyForceIntervalLoadCase = new AmIntervalLoadCase(amInterval, item);
						amInterval.IntervalLoadCases.Add(bodyForceIntervalLoadCase);
					}
					// Parameters and coefficient are taken from the closing step; under the merge
					// rule they equal those of every step merged into this interval.
					AmParameters parameters = DataCenter.Instance.AmParameters.ElementAt(aTVypKrok.vy_parametry);
					amInterval.SetParameters(parameters);
					amInterval.IntervalMultiplier = aTVypKrok.ch_koeficient * mergedStepCount;
					amTaskStatic.Intervals.Add(amInterval);
					// mergedStepCount is reset to 0 and then raised to 1 below, so the next interval starts
					// counting at one step.
					mergedStepCount = 0;
				}
				mergedStepCount++;
			}
			// The task is added once after the loop; with no steps it is added with no intervals.
			DataCenter.Instance.AmTasks.Add(amTaskStatic, true, null);
			return true;
		}
	}
}
