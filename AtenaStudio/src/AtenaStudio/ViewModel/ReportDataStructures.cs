/*
 * Holds data gathered for a report. ReportInputBlock parses the text result of an output command
 * into a table of quantity names, units and value rows. ReportStepBlock collects, for each
 * analysis step, the images, output tables and 1D force and moment evolutions to include, and owns
 * the bitmaps it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AtenaStudio.ObjectModel;
using System.Drawing;

namespace AtenaStudio.ViewModel
{
    public class ReportInputBlock
    {
        public ReportInputBlock(string name, string outputResult)
        {
            this.Name = name;
            parseOutputCommandResult(outputResult);
        }

        public string Name { get; private set; }

        public string[] Quantities { get; private set; }

        public string[] Units { get; private set; }

        public List<string[]> Values { get; private set; } = new List<string[]>();

        private void parseOutputCommandResult(string result)
		{
            // Empty lines are dropped, so they never count as quantity, unit or value rows.
            var lines = result.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            bool separatorFound = false;
            int stage = -1;
            for(int i=0;i <lines.Length;i++)
			{
                var line = lines[i];
                // Everything before the first line containing "----" is ignored. If no such line
                // exists, Quantities and Units stay null and Values stays empty. A later separator
                // line starts over, so the next line replaces Quantities.
                if(line.Contains("----"))
				{
                    separatorFound = true;
                    stage = 0;
					continue;
				}
                if(separatorFound)
				{
                    // For example, the lines "----", "Fx;Fy", "kN;kN" and "1;2" give Quantities
                    // [Fx, Fy], Units [kN, kN] and one value row [1, 2].
                    switch(stage)
					{
                        case 0:
                            this.Quantities = line.Split(new char[] { ';' });
                            break;
                        case 1:
                            this.Units = line.Split(new char[] { ';' });
                            break;
                        default:
                            this.Values.Add(line.Split(new char[] { ';' }));
                            break;
					}
                    stage++;
				}
			}
		}
    }

    public class ReportStepBlock
    {
        public ReportStepBlock(AnalysisStep step)
        {
            this.Step = step;
            // All collections start empty and are filled by callers. Their setters are private, so
            // the block keeps the same lists for its whole life.
            this.StructureImages = new List<Bitmap>();
            this.DiagramImages = new List<Bitmap>();
            this.OutputData = new Dictionary<ReportOutputDataItem, List<string[]>>();
            this.Evolutions1dOfForcesAndMoments = new List<(string, string, string)>();
        }
        public AnalysisStep Step { get; private set; }
        public List<Bitmap> StructureImages { get; private set; }
        public List<Bitmap> DiagramImages { get; private set; }
        public Dictionary<ReportOutputDataItem, List<string[]>> OutputData { get; private set; }
        public List<(string, string, string)> Evolutions1dOfForcesAndMoments { get; private set; }
        /// <summary>
        /// Releases every structure and diagram bitmap. The lists still hold the disposed bitmaps
        /// afterwards, so those bitmaps must not be used again.
        /// </summary>
        public void Dispose()
        {
            foreach (Bitmap b in this.StructureImages)
            {
                b.Dispose();
            }
            foreach (Bitmap b in this.DiagramImages)
            {
                b.Dispose();
            }
        }
    }
}
