/*
 * Partial class piece that holds the command's running totals and builds the summary text shown
 * after each apply. Apply adds to the three counters and passes each result list to
 * addTextToResultMessage, which appends one sentence per non-empty list.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Commands
{
    #region Main body

    public sealed partial class Interfaces2dExtrudableMakeCommand : CADCommand, IScriptable
    {
        #region Fields

        /// <summary>
        /// Prompt shown when interaction starts and again after Escape while objects are still
        /// selected.
        /// </summary>
        private readonly string _selectInterfaces2dPrompt = AtenaStudio.Localization.Commands.Interfaces2dSeparatedByComma;

        /// <summary>
        /// Running totals that startInteraction resets to zero, each Apply adds to, and Exit
        /// reports in its end message.
        /// </summary>
        private int _fixedCount;
        private int _unfixedCount;
        private int _alreadyExtrudableCount;

        #endregion

        #region Private methods

        /// <summary>
        /// Appends nothing for an empty list; otherwise appends the label, the count and the ids
        /// sorted ascending, so ids 7 and 2 appear as 2 then 7.
        /// </summary>
        private void addTextToResultMessage(StringBuilder resultMessage, List<GmInterface2d> interfaces2d, string startingText)
        {
            if (interfaces2d.Count() > 0)
            {
                resultMessage.FormatAppend("{0} interfaces 2d ({1}): {2}. ", startingText, interfaces2d.Count(),
                   interfaces2d.Select(s => s.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }
        }

        #endregion
    }

    #endregion

}
