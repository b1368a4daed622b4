/*
 * Drives a text command line. Apply takes the typed text and strips its spaces. It then sends the
 * text to a global-parameter definition, to the running interactive command, or to a named command
 * found through CommandMap, and records it in a history buffer. The history is a fixed ring of 100
 * strings: lastAddedIndex fills it, traverseIndex browses it through MoveToPreviousCommand and
 * MoveToNextCommand, and isCommandEmpty tells both whether the input box shows a recalled entry.
 * Escape clears the input and resets the history cursor and the prompt. The prompt follows
 * whatever BaseCommand announces through its static PromptWasChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class CommandLineViewModel : ObservableObject
    {
        /// <summary>
        /// Ring size; once 100 commands are stored, the 101st overwrites slot 0.
        /// </summary>
        private readonly int historyCapacity = 100;
        private string[] commandsHistory = null;

        /// <summary>
        /// Slot of the newest stored command; -1 means nothing has been stored, which both history
        /// methods test before touching the array.
        /// </summary>
        private int lastAddedIndex;
        /// <summary>
        /// Slot currently shown while browsing; Apply and Escape park it on the newest entry.
        /// </summary>
        private int traverseIndex;
        /// <summary>
        /// Set once the ring has wrapped; from then on browsing may cycle past slot 0 and the last
        /// slot.
        /// </summary>
        private bool isHistoryFilled;
        /// <summary>
        /// True when the input box is not showing a history entry; the next MoveToPreviousCommand
        /// then shows the slot at traverseIndex without stepping back first.
        /// </summary>
        private bool isCommandEmpty;
        private readonly string defaultCommandPrompt = "Command";
        private string inputText;
        private string commandPrompt;

        public CommandLineViewModel()
        {
            commandsHistory = new string[historyCapacity];

            lastAddedIndex = -1;
            traverseIndex = -1;
            isHistoryFilled = false;
            isCommandEmpty = true;

            CommandPrompt = defaultCommandPrompt;
            InputText = null;

            Commands.BaseCommand.PromptWasChanged += BaseCommand_PromptWasChanged;
        }

        private void BaseCommand_PromptWasChanged(string prompt)
        {
            CommandPrompt = prompt;
        }

        #region Public properties

        public string InputText
        {
            get => inputText;
            set
            {
                if (inputText != value)
                {
                    inputText = value;
                    RaisePropertyChanged(nameof(InputText));
                }
            }
        }

        public string CommandPrompt
        {
            // The colon is added on read only, so the setter compares and stores the bare word;
            // setting "Command" reads back as "Command:".
            get => commandPrompt + ":";
            set
            {
                if (commandPrompt != value)
                {
                    commandPrompt = value;
                    RaisePropertyChanged(nameof(CommandPrompt));
                }
            }
        }
        #endregion

        public void Apply()
        {
            string text = InputText;
            bool isEmpty = string.IsNullOrWhiteSpace(text);

            if (isEmpty)
            {
                // Whitespace or null input becomes empty, so the Replace below never runs on null.
                text = string.Empty;
            }

            text = text.Replace(" ", ""); // no space accepted in commands and parameters names

            // The flag is raised only for the duration of the dispatch, so code run by the command
            // can tell it was started from the command line.
            Settings.ActiveState.CommandLineExecuted = true;
            parseCommandAndExecute(text, isEmpty);
            Settings.ActiveState.CommandLineExecuted = false;

            // Empty submissions still reach an interactive command but are never stored. Example:
            // with three stored commands lastAddedIndex is 2 and the next one goes to slot 3; at
            // 99 the increment reaches 100, wraps to 0 and marks the ring filled.
            if (isEmpty == false)
            {
                lastAddedIndex++;
                if (lastAddedIndex == historyCapacity)
                {
                    // Start over
                    lastAddedIndex = 0;
                    isHistoryFilled = true;
                }
                commandsHistory[lastAddedIndex] = text; // Save into history
                traverseIndex = lastAddedIndex; // Set traversing index to last added command
            }
            // Reset text to emtpy text
            isCommandEmpty = true;
            InputText = string.Empty;
        }

        private void parseCommandAndExecute(string text, bool isEmpty)
        {
            // Text containing '=' is taken as a parameter assignment before any other check, even
            // while an interactive command is active, and the parameter list is then shown.
            if (!isEmpty && text.Contains('='))
            {
                Commands.GlobalParameterCreateCommand.Instance.Execute(text);
                UserInterface.PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GlobalParameter);
                return;
            }

            if (Settings.ActiveState.ActiveInteractiveCommand != null)
            {
                // An active interactive command receives every submission, including the empty
                // string, and no mapped command runs.
                Settings.ActiveState.ActiveInteractiveCommand.Execute(text);
                // Do not execute any other command
            }
            else
            {
                if (isEmpty == false)
                {
                    if (Commands.CommandMap.Dictionary.TryGetValue(text, out Commands.CommandTypeObject value))
                    {
                        // The mapped name is resolved to a type in the
                        // AtenaStudio.Preprocessor.Commands namespace of the
                        // AtenaStudio.Preprocessor.Common assembly; its public static Instance
                        // property supplies the object that is executed with a null parameter.
                        var type = Type.GetType("AtenaStudio.Preprocessor.Commands." + value.CommandName + ", AtenaStudio.Preprocessor.Common");

                        var obj = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null, null) as Commands.BaseCommand;
                        obj.Execute(null);
                    }
                    else
                    {
                        Messaging.MessageCenter.Instance.WarningMessage(string.Format("Unrecognized command: {0}", text));
                    }
                }
            }
        }

        #region Helper methods for command history

        /// <summary>
        /// Steps back one entry; from an empty input it recalls the newest entry first, however
        /// many there are. Before the buffer wraps it stops at slot 0; afterwards it wraps to
        /// the last slot.
        /// </summary>
        public void MoveToPreviousCommand()
        {
            if (lastAddedIndex >= 0)
            {
                // Stepping back is allowed unless the cursor is on slot 0 of an unwrapped ring
                // with a recalled entry showing. Example with three commands: starting from an
                // empty input, the calls show slots 2, 1 and 0, and a fourth call changes nothing.
                if ((traverseIndex != 0) || isCommandEmpty || (isHistoryFilled == true))
                {
                    if (!isCommandEmpty)
                    {
                        traverseIndex--;
                        if (traverseIndex < 0)
                        {
                            traverseIndex = historyCapacity - 1;
                        }
                    }
                    InputText = commandsHistory[traverseIndex];
                    isCommandEmpty = false;
                }
            }
        }
        public void MoveToNextCommand()
        {
            if (lastAddedIndex >= 0)
            {
                // Moves forward while the cursor is behind the newest entry, or freely once the
                // ring has wrapped; otherwise the box is cleared. Continuing the example, from
                // slot 0 the calls show slots 1 and 2 and then clear the input, leaving
                // traverseIndex on 2 so the next MoveToPreviousCommand shows slot 2 again.
                if (((traverseIndex != (historyCapacity - 1)) && (traverseIndex < lastAddedIndex)) || isHistoryFilled == true)
                {
                    // Add to traversing index
                    traverseIndex++;
                    if (traverseIndex == historyCapacity)
                    {
                        traverseIndex = 0; // Start over
                    }
                    // Enter the text
                    InputText = commandsHistory[traverseIndex];
                    isCommandEmpty = false;
                }
                else
                {
                    InputText = string.Empty;
                    isCommandEmpty = true;
                }
            }
            else
            {
                InputText = string.Empty;
                isCommandEmpty = true;
            }
        }

        #endregion

        public void Escape()
        {
            InputText = string.Empty;
            // Together with marking the input empty, this makes the next MoveToPreviousCommand
            // recall the newest command first.
            traverseIndex = lastAddedIndex; // Set traverse index to the last added command.
            isCommandEmpty = true;
            CommandPrompt = defaultCommandPrompt;
        }
    }
}
