/*
 * Tests for the calibration record store, each run against a store kept in a fresh temporary
 * folder. Open attaches a new source to that folder on every call, so a second Open shows only
 * what the first one wrote to disk. Record builds a full client, location, workstation and display
 * chain, then saves a session on it. The tests cover reopening, text search, refusal of blank
 * names, trimming of workstations, column-name localisation, switching a session's client, edit
 * copies that apply only on Save, and the save, search and reload path of an application context.
 */
using System;
using System.IO;
using System.Linq;
using Cal.CalDB;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class CalibrationDbTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so the Guid suffix gives every
        /// test its own folder and no test sees another test's records.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "CalDbTests_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Deletes the folder and everything in it after the test; the Exists check covers tests
        /// that never created it.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Opens a new source on the folder instead of keeping one, which is what lets the tests
        /// check persistence by simply opening again.
        /// </summary>
        private ICalDB_Source Open()
        {
            return CalDB_Finder.Open(folder);
        }

        /// <summary>
        /// The six numeric arguments stay at -1 in every call here, so results differ only by the
        /// search text.
        /// </summary>
        private static CalibrationSummary[] Search(ICalDB_Source db, string text)
        {
            return db.SearchCalibrations(-1, -1, -1, -1, -1, -1, text);
        }

        /// <summary>
        /// Records a session for a new client, at a workstation of one display.
        /// </summary>
        private TemporaryCalibration Record(ICalDB_Source db, string client, string manufacturer, string serial)
        {
            // Client is never set on the session directly; later tests read session.Client, so it
            // is expected to follow from the Location chosen here.
            IClientLocation location = db.AddClient(client, "", "", new TemporaryAddress()).AddLocation("Lab", "", new TemporaryAddress());
            IWorkstation workstation = location.AddWorkstation("Bench", "", manufacturer, "M1", serial, "");
            TemporaryCalibration session = db.GetDefaultTempCalibration();
            session.Location = location;
            session.Workstation = workstation;
            // Uses the display the workstation was created with; the first test expects its name
            // to be the manufacturer and model joined by a space.
            session.Display = workstation.Displays.First();
            session.Name = client + " run";
            // Each client gets its own file name in the test folder, so two recorded sessions
            // never share a path.
            session.CalibrationFileNameFullPath = Path.Combine(folder, client + ".cdfx");
            db.SaveCalibration(session);
            return session;
        }

        [Fact]
        public void StoreKeepsRecordsAcrossReopen()
        {
            ICalDB_Source db = Open();
            // The identity is added before the session, and the reopened default session is
            // expected to carry it, address included.
            db.AddIdentity("Acme Cal", "http://acme.example", "", "", new TemporaryAddress { City = "Springfield" }, null);
            TemporaryCalibration session = Record(db, "Globex", "Sony", "S-1");
            session.Client.Notes = "VIP";
            session.Client.SaveChanges();

            // The fresh source reads only what reached disk, including the client note saved
            // through SaveChanges after the session was stored.
            ICalDB_Source reopened = Open();
            TemporaryCalibration restored = reopened.GetDefaultTempCalibration();
            Assert.Equal("Springfield", restored.Identity.Address.City);
            Assert.Equal("VIP", restored.Client.Notes);
            Assert.Equal("Bench", restored.Workstation.Name);
            Assert.Equal("Sony M1", restored.Display.Name);
            // Empty search text matches the one saved session.
            CalibrationSummary found = Search(reopened, "").Single();
            Assert.Equal(session.CalibrationID, found.CalibrationID);
            Assert.Equal("Acme Cal", found.Identity.Name);
        }

        [Fact]
        public void SearchFindsSessionsByTheirFields()
        {
            ICalDB_Source db = Open();
            Record(db, "Globex", "Sony", "S-100");
            Record(db, "Initech", "Eizo", "E-200");

            // Empty text returns both sessions. Matching ignores case, since lower-case text finds
            // the upper-case serial, and every word must match, since one client's name with the
            // other's manufacturer finds nothing.
            Assert.Equal(2, Search(db, "").Length);
            Assert.Equal("Initech", Search(db, "e-200").Single().Client.Name);
            Assert.Equal("Globex", Search(db, "globex sony").Single().Client.Name);
            Assert.Empty(Search(db, "globex eizo"));
        }

        [Fact]
        public void BlankRequiredNameIsRefused()
        {
            ICalDB_Source db = Open();
            // A name of only spaces counts as blank: nothing is added and no client becomes
            // selected.
            Assert.Null(db.AddClient("  ", "", "", new TemporaryAddress()));
            Assert.Null(db.SelectedClient);

            IClient client = db.AddClient("Globex", "", "", new TemporaryAddress());
            Assert.Null(client.AddLocation("", "", new TemporaryAddress()));
            // Blanking an existing client's name and saving leaves the stored name in place, as a
            // fresh Open shows.
            client.Name = "";
            client.SaveChanges();
            Assert.Equal("Globex", Open().SelectedClient.Name);
        }

        [Fact]
        public void TrimRemovesOnlyUnusedDefaultWorkstations()
        {
            ICalDB_Source db = Open();
            IClient client = db.AddClient("Globex", "", "", new TemporaryAddress());
            IClientLocation unused = client.AddLocation("Lab", "", new TemporaryAddress());
            IClientLocation used = client.AddLocation("Shop", "", new TemporaryAddress());
            // The session ties the second location and its current workstation to a saved record;
            // the first location has no record.
            TemporaryCalibration session = db.GetDefaultTempCalibration();
            session.Location = used;
            session.Workstation = used.SelectedWorkstation;
            db.SaveCalibration(session);

            foreach (IClientLocation location in new[] { unused, used })
            {
                location.AddWorkstation("Bench", "", "Sony", "M1", "S-1", "");
                // Trim runs after a workstation is added to each location; afterwards only the
                // location no session refers to is left without a selected workstation.
                location.TrimUnusedDefaultWorkstations();
            }
            Assert.Null(unused.SelectedWorkstation);
            Assert.NotNull(used.SelectedWorkstation);
        }

        [Fact]
        public void DB_LocalizerUsesSavedDefinitionThenDefault()
        {
            // The localizer reads its definitions from this file, so the folder must exist before
            // the file is written.
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "DB_Definitions.xml");
            File.WriteAllText(path, "<DB_Definitions>"
                + "<Definition Name=\"A\"><Column Name=\"Client_Name\">Customer</Column></Definition>"
                + "<Definition Name=\"B\"><Column Name=\"Client_Name\">Kunde</Column></Definition>"
                + "<DefaultDefinition Name=\"Default\"><Column Name=\"Calibration_Date\">Date</Column></DefaultDefinition>"
                + "</DB_Definitions>");
            // Preferences pick definition B by its name.
            var preferences = new Preferences { SelectedDB_Definition = "B" };

            var localizer = new DB_Localizer(path, null, preferences);
            // Client_Name comes from B. Calibration_Date exists only in the default definition and
            // falls back to it, and an unknown column with the second argument true yields an
            // empty string.
            Assert.Equal("Kunde", localizer.Localize("Client_Name"));
            Assert.Equal("Date", localizer.Localize("Calibration_Date"));
            Assert.Equal("", localizer.Localize("Unknown", true));
            // Delocalize maps the shown text back to its column name through the selected
            // definition.
            Assert.Equal("Client_Name", localizer.Delocalize("Kunde"));
            // Choosing a definition through the localizer writes its name back into the
            // preferences object.
            localizer.SelectedDefinition = localizer.AvailableDefinitions[0];
            Assert.Equal("A", preferences.SelectedDB_Definition);
        }

        [Fact]
        public void SessionRecordsFollowTheChosenClient()
        {
            ICalDB_Source db = Open();
            TemporaryCalibration recorded = Record(db, "Globex", "Sony", "S-1");
            // The copy starts from the recorded session; moving it to a client with no locations
            // clears both Location and Display.
            var session = new TemporaryCalibration(recorded) { Client = db.AddClient("Initech", "", "", new TemporaryAddress()) };
            Assert.Null(session.Location);
            Assert.Null(session.Display);

            // Returning to the first client restores the very same workstation and display
            // objects, not equal copies.
            session.Client = recorded.Client;
            Assert.Same(recorded.Workstation, session.Workstation);
            Assert.Same(recorded.Display, session.Display);
        }

        [Fact]
        public void EditCopiesReachTheRecordsOnlyOnSave()
        {
            ICalDB_Source db = Open();
            IIdentity identity = db.AddIdentity("Acme Cal", "", "", "", new TemporaryAddress(), null);
            ICalibrator calibrator = db.AddCalibrator("Ann", "555", "", "", null);
            TemporaryCalibration session = Record(db, "Globex", "Sony", "S-1");

            // Each Editable wrapper keeps its changes apart from the record until Save, which the
            // still-empty Email proves.
            var client = new EditableClient(session.Client) { Email = "it@globex.example" };
            client.Address.City = "Cypress Creek";
            var location = new EditableClientLocation(session.Location) { Name = "Plant 2" };
            var workstation = new EditableWorkstation(session.Workstation) { Description = "Grading" };
            var display = new EditableDisplay(session.Display) { Serial = "S-2", Row = 2 };
            var editedIdentity = new EditableIdentity(identity) { URL = "http://acme.example" };
            var editedCalibrator = new EditableCalibrator(calibrator) { Phone = "556" };
            Assert.Equal("", session.Client.Email);

            client.Save();
            location.Save();
            workstation.Save();
            display.Save();
            editedIdentity.Save();
            editedCalibrator.Save();
            // Reopening the store proves that every Save reached disk.
            TemporaryCalibration reopened = Open().GetDefaultTempCalibration();
            Assert.Equal("Cypress Creek", reopened.Client.Address.City);
            Assert.Equal("it@globex.example", reopened.Client.Email);
            Assert.Equal("Plant 2", reopened.Location.Name);
            Assert.Equal("Grading", reopened.Workstation.Description);
            Assert.Equal("S-2", reopened.Display.Serial);
            Assert.Equal(2, reopened.Display.Row);
            Assert.Equal("http://acme.example", reopened.Identity.URL);
            Assert.Equal("556", reopened.Calibrator.Phone);
        }

        [Fact]
        public void ActiveSessionIsSavedFoundAndReopened()
        {
            var context = new TestAppContext();
            context.StartNewWorkFlow("Calibration");
            IClient client = context.CalDB.AddClient("Initech", "", "", new TemporaryAddress());
            client.SelectedLocation = client.AddLocation("Lab", "", new TemporaryAddress());
            context.ActiveCalibrationSession.Name = "Initech run";

            // Saving with true only sets IsSaveDataAction; no record that search can find is
            // written.
            context.SaveActiveCal(true);
            Assert.True(context.IsSaveDataAction);
            Assert.Empty(context.CalDB.SearchCalibrations(-1, -1, -1, -1, -1, -1, "initech"));

            // Saving with false records the session.
            context.SaveActiveCal(false);
            TemporaryCalibration first = context.ActiveCalibrationSession;
            // EditNewCalibration starts an unrecorded session with ID -1 that keeps the previous
            // location, so the next save creates a second record.
            context.EditNewCalibration();
            Assert.True(context.IsSessionUnrecorded);
            Assert.Equal(-1, context.ActiveCalibrationSession.CalibrationID);
            Assert.Same(first.Location, context.ActiveCalibrationSession.Location);
            context.SaveActiveCal(false);
            // After the two saves with false, WindowsShown is expected to be 2.
            Assert.Equal(2, context.WindowsShown);

            // Both words must match, which finds both sessions, each with its own file.
            CalibrationSummary[] found = context.CalDB.SearchCalibrations(-1, -1, -1, -1, -1, -1, "initech lab");
            Assert.Equal(2, found.Length);
            Assert.NotEqual(found[0].Path.FullName, found[1].Path.FullName);
            CalibrationSummary summary = found.Single(f => f.CalibrationID == first.CalibrationID);
            // Clearing the workflow first means the next assertion can pass only if the load
            // installed the file's workflow.
            context.CurrentWorkflow = null;
            Assert.True(context.WFLoadSave.LoadWorkFlowFromFile(summary.Path.FullName, -1, WorkflowSaveRestoreTypes.Full));
            Assert.Equal(summary.Path.FullName, context.CurrentWorkflow.WorkflowFileName);
        }
    }
}
