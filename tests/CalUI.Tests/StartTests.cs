/*
 * Tests start-up helpers: conversion between level codes and percentages, localized messages, the
 * main menu's workflow and report lists, saved hardware settings, and batching of driver errors
 * during start-up. RecordingInteraction implements IUserInteraction by storing each message text
 * and answering OK. Tests that install it, or a localizer, keep the previous static value and
 * restore it in a finally block, so later tests see the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    [Collection("Simulated devices")]
    public class StartTests
    {
        /// <summary>
        /// Also used by WorkflowHubTests. GetUserResponse always returns OK, so every question is
        /// answered as if confirmed.
        /// </summary>
        internal class RecordingInteraction : IUserInteraction
        {
            public readonly List<string> Messages = new List<string>();

            public void ShowUserMessage(string message, string caption, MessageBoxIcon boxIcon)
            {
                Messages.Add(message);
            }

            public DialogResult GetUserResponse(string message, string caption, MessageBoxButtons buttonOptions, MessageBoxIcon boxIcon)
            {
                Messages.Add(message);
                return DialogResult.OK;
            }
        }

        [Fact]
        public void LevelsConvertBetweenCodesAndPercentAtVideoAndPcRange()
        {
            // The expected values fit a linear map. With both flags true, 0% gives 16 and 100%
            // gives 235. With the first flag false, 50% gives 502, which is 64 + 0.5 × 876. With
            // the second flag false, 50% of 255 is 127.5, which rounds to 128.
            Assert.Equal(16, Utility.GetBitFromPercent(0, true, true));
            Assert.Equal(235, Utility.GetBitFromPercent(100, true, true));
            Assert.Equal(502, Utility.GetBitFromPercent(50, false, true));
            Assert.Equal(128, Utility.GetBitFromPercent(50, true, false));
            // In the other direction, (38 − 16) / 219 × 100 = 10.05, which rounds to 10.0. Code 0
            // gives −16 / 219 × 100 = −7.3 at one decimal.
            Assert.Equal(10.0, Utility.GetPercentRoundedFromBit(38, true, true));
            Assert.Equal(-7.3, Utility.GetPercentRoundedFromBit(0, true, true));
            // Expanded, a video-level code is stretched to full range and clipped.
            Assert.Equal(255, Utility.PercentToPCLevelByte(240, true, true, true));
            // Traced: (240 − 16) × 255 / 219 is about 260.8, which clips to 255. With the last
            // flag false, 240 comes back unchanged.
            Assert.Equal(240, Utility.PercentToPCLevelByte(240, true, true, false));
        }

        [Fact]
        public void ShippedLanguageTableGivesTheTextWithTheCallersDetailAndUnknownKeysFallBack()
        {
            var interaction = new RecordingInteraction();
            IUserInteraction previousInteraction = UI_IUserInteraction.Interaction;
            ILocalizer previous = Localizer.LocalizerObj;
            UI_IUserInteraction.Interaction = interaction;
            try
            {
                // Loads the language tables from the Loader.ccfx next to the test binaries, then
                // installs the localizer built from them. A key with no entry comes back as the
                // key itself.
                LanguageManager.LoadLanguageSets(new LoaderInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Loader.ccfx")));
                Localizer.LocalizerObj = LanguageSetLocalizer.GetLocalizer() as ILocalizer;
                Assert.Equal("MISSING_KEY", Localizer.LOC("MISSING_KEY"));
                string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + WorkflowLoadSave.WorkflowExtension);

                // The random file name does not exist, so the load fails. The failure is expected
                // as exactly one message, which names the path.
                Assert.False(new TestAppContext().LoadWorkFlowFromFile(path, WorkflowSaveRestoreTypes.Full));

                Assert.Equal("The workflow " + path + " could not be loaded.", interaction.Messages.Single());
            }
            finally
            {
                Localizer.LocalizerObj = previous;
                UI_IUserInteraction.Interaction = previousInteraction;
            }
        }

        [Fact]
        public void MainMenuListsTheBuiltInWorkflowsThenBrowse()
        {
            var context = new TestAppContext();
            // Only Displays/Grayscale.cwfx exists under this folder, so the menu should list that
            // workflow, with its folder name as the category, followed by the browse entry.
            string folder = Path.Combine(Path.GetTempPath(), "CalUI.Tests", Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "Displays"));
            File.WriteAllText(Path.Combine(folder, "Displays", "Grayscale.cwfx"), string.Empty);
            context.WFLoadSave.WorkflowPath = folder + Path.DirectorySeparatorChar;

            List<WorkflowMenuItemInfo> items = new MainMenuControlVM(context).WorkflowMenuItems;

            Assert.Equal(2, items.Count);
            Assert.Equal("Grayscale", items[0].Name);
            Assert.Equal("Displays", items[0].Info.WorkflowCategory);
            Assert.True(items[1].IsBrowse);
            Assert.Null(items[1].Info);
        }

        [Fact]
        public void MainMenuReportListChangesWhenTheContextOffersOtherReports()
        {
            var context = new TestAppContext();
            var menu = new MainMenuControlVM(context);
            // A fresh context has no report files, so the report menu holds only the browse entry.
            Assert.True(menu.ReportMenuItems.Single().IsBrowse);
            var raised = new List<string>();
            menu.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            // An empty file in the user's custom reports folder is enough to be listed. Starting a
            // workflow is expected to raise PropertyChanged for ReportMenuItems and put Mine
            // first.
            File.WriteAllText(Path.Combine(context.ConfigManager.UsersFileInfo.CustReportsDirPath, "Mine" + WorkflowLoadSave.ReportExtension), string.Empty);

            context.StartNewWorkFlow("Calibration");

            Assert.Contains("ReportMenuItems", raised);
            Assert.Equal("Mine", menu.ReportMenuItems[0].Name);
        }

        [Fact]
        public void SettingsRememberTheConnectedHardwareForTheNextStart()
        {
            var context = new TestAppContext();
            // Connects the simulated device as the current source, which RememberHardware then
            // records in the settings.
            SourceDeviceInfo sourceInfo = context.ConfigManager.SupportedSources.Values.First(s => s.Value == TestAppContext.SimulatedDeviceID);
            var source = context.TheContextManager.AddSource(new SourceInitObject(sourceInfo.Key, 0, sourceInfo));
            context.TheContextManager.SourceResponse = source;
            try
            {
                context.CurrentAppSettings.RememberHardware(context.TheContextManager);
                context.CurrentAppSettings.Save();

                // After reloading the saved file, the test sets SourceInfo itself before building
                // an init object. No display was connected, so none is restored.
                AppSettings restored = AppSettings.Load(context.CurrentAppSettings.FilePath);
                Assert.Equal(sourceInfo.Key, restored.RestoredSource.SourceKey);
                restored.RestoredSource.SourceInfo = sourceInfo;
                Assert.Equal(sourceInfo.Key, restored.RestoredSource.GetSourceInitObject().SourceKey);
                Assert.Null(restored.RestoredDisplay);
            }
            finally
            {
                // Removing the source in finally means a failed assertion leaves no connected
                // device for other tests in the collection.
                context.TheContextManager.RemoveSource(source);
            }
        }

        [Fact]
        public void DriverErrorsOfTheStartAreShownTogetherWhenItEnds()
        {
            var interaction = new RecordingInteraction();
            IUserInteraction previous = UI_IUserInteraction.Interaction;
            UI_IUserInteraction.Interaction = interaction;
            try
            {
                // Between BeginStartUp and EndStartUp, reported errors are not shown. EndStartUp
                // then shows them as one message, in the order reported and joined by newlines.
                DllErrorHandler.BeginStartUp();
                DllErrorHandler.Report(new Exception("first"));
                DllErrorHandler.Report(new Exception("second"));
                Assert.Empty(interaction.Messages);
                DllErrorHandler.EndStartUp();
                Assert.Equal("first" + Environment.NewLine + "second", interaction.Messages.Single());
            }
            finally
            {
                UI_IUserInteraction.Interaction = previous;
            }
        }
    }
}
