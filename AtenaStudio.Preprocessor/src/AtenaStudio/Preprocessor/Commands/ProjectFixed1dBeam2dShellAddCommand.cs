/*
 * Adds a named fixed 1D–2D contact entry to the project settings and records it as a script line.
 * DoExecute accepts only an AmFixed1d2dContactName, which TryParseScript builds from three or five
 * arguments. It passes the entry to processScript, which adds it to
 * ProjectSettings.Instance.AmFixed1d2dContactNames and writes ToScript's output to the script
 * history. The command derives from BaseCommand, not UndoableCommand, and has no undo.
 */
using System;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ProjectFixed1dBeam2dShellAddCommand : BaseCommand, IScriptable
    {
        private static readonly ProjectFixed1dBeam2dShellAddCommand _instance;

        static ProjectFixed1dBeam2dShellAddCommand()
        {
            _instance = new ProjectFixed1dBeam2dShellAddCommand();
        }

        public static ProjectFixed1dBeam2dShellAddCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private ProjectFixed1dBeam2dShellAddCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is AmFixed1d2dContactName)
                this.processScript(parameter as AmFixed1d2dContactName);
            else
                throw new NotImplementedException();
        }

        public String ToScript(Object parameter)
        {
            if (parameter is AmFixed1d2dContactName residualsLogName)
            {
                // Five named values are written: contact name, distance, radius, outside element
                // and unit.
                String parameters = ConvertHelper.ToStringSeparatedByComma(new Object[] { residualsLogName.Name, residualsLogName.Distance,
                residualsLogName.Radius, residualsLogName.OutsideElement, residualsLogName.FixedContactUnit },
                new String[] { "contactName", "distance", "radius", "outsideElement", "unit" });
                String script = ScriptManager.CreateScript(GetType().Name, parameters);

                return script;
            }
            
            throw new NotImplementedException();
        }

        public Boolean TryParseScript(Object[] args, out Object result)
        {
            result = null;
            
            // Any count other than three or five is rejected; the first two slots are always name
            // and distance, and a distance that does not parse fails the line.
            if (args.Length == 3 || args.Length == 5)
            {
                // 1. Name
                String name = args[0].ToString();

                // 2. Distance
                if (!ParserHelper.TryParse(args[1].ToString(), out Double distance))
                    return false;

                // The short form takes the outside element from the third slot and fills the third
                // and fourth constructor arguments with 0.5 and 0.02.
                if (args.Length == 3)
                {
                    // 3. Outside Element
                    if (args[2] == null)
                        return false;
                    String outsideElement = args[2].ToString();

                    result = new AmFixed1d2dContactName(name, distance, 0.5, 0.02, outsideElement);
                    return true;
                }
                else if (args.Length == 5)
                {
                    // 3. Radius
                    if (!ParserHelper.TryParse(args[2].ToString(), out Double  radius))
                        return false;

                    // 4. Diameter
                    if (!ParserHelper.TryParse(args[3].ToString(), out Double  diameter))
                        return false;

                    // 5. Outside Element
                    if (args[4] == null)
                        return false;
                    String outsideElement = args[4].ToString();

                    result = new AmFixed1d2dContactName(name, distance, radius, diameter, outsideElement);
                    return true;
                }
            }            

            return false;
        }

        protected override void processScript<T>(T parameter)
        {
            AmFixed1d2dContactName item = parameter as AmFixed1d2dContactName;
            // The entry is added first, and the script is written from that same object
            // afterwards.
            ProjectSettings.Instance.AmFixed1d2dContactNames.Add(item);

            // Add a command to command history
            String script = this.ToScript(item);
            // Every entry added through this command is recorded, including those coming from a
            // replayed script.
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }
    }
}
