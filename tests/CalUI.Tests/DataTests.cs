/*
 * Tests for data export, field values, user fields, check windows, the pivot grid, pass and fail
 * logic, and export settings, all on a workflow started as Data. The constructor runs again for
 * every test: it adds two measurements to the first layout's first history and keeps them in
 * readings. The grey reading stays the latest until a test adds the white one again. Most tests
 * add a window or evaluator to that layout, push a new measurement through calContext, and check
 * that the view follows. Many also write the workflow to a temporary file and read it back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Cal.CalIO;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other, so tests under
    /// this name do not overlap.
    /// </summary>
    [Collection("Simulated devices")]
    public class DataTests
    {
        private readonly TestAppContext app = new TestAppContext();
        private readonly DataHistory history;
        private readonly List<MeasureDataPoint> readings = new List<MeasureDataPoint>();

        /// <summary>A workflow whose first history holds a white and a grey measurement.</summary>
        public DataTests()
        {
            app.StartNewWorkFlow("Data");
            history = (DataHistory)app.CurrentWorkflow.LayoutCategories[0].Layouts[0].History[0];
            foreach (int level in new[] { 255, 128 })
            {
                var point = new MeasureDataPoint { Label = "Level " + level };
                // XYZ scale with the level, and Y gets a 0.01 offset: level 255 gives Y ≈ 100.021,
                // while level 128 gives Y ≈ 50.212 and X ≈ 47.706.
                point.SetMeasured(0.3727 * level, 0.3922 * level + 0.01, 0.427 * level);
                history.calContext.AddMeasurement(RunType.NONE, point);
                readings.Add(point);
            }
        }

        [Fact]
        public void ExportWritesTheMeasuredNumbersWithUserFields()
        {
            // User fields are written first in the file, as name and value.
            app.CurrentWorkflow.UserFieldSource.UserFields.Add(new StringUserField("Operator") { Value = "Ann" });
            string path = Path.GetTempFileName();
            var export = new DataExportToolVM(app, history) { ExportFormat = DataExportFormat.CSV };

            // The settings string names the file and the delimiter as key=value pairs; the next
            // arguments give the run type and the columns to write.
            Assert.True(export.DataSave(history, true, "File=" + path + ";Delimiter=SemiColon", "NONE", "Y,x", null));

            string[] lines = File.ReadAllLines(path);
            // The header is the user fields, a blank line, then RunType, Label and the chosen
            // columns in the order given.
            Assert.Equal(new[] { "Operator;Ann", "", "RunType;Label;Y;x" }, lines.Take(3));
            // Numbers use the invariant culture, so the decimal point does not depend on the
            // machine.
            Assert.Equal(readings.Select(p => "NONE;" + p.Label + ";" + p.Y.ToString(CultureInfo.InvariantCulture) + ";" + p.x.ToString(CultureInfo.InvariantCulture)), lines.Skip(3));
            Assert.True(readings[0].Y > readings[1].Y);
        }

        [Fact]
        public void ExportInColumnsTurnsEachRunTypeBlock()
        {
            string path = Path.GetTempFileName();
            // Columns orientation turns each run type block, so each quantity becomes a row and
            // each measurement a column; the delimiter defaults to a comma.
            var export = new DataExportToolVM(app, history) { ExportOrientation = DataOrientations.COLUMNS };

            Assert.True(export.DataSave(history, true, "File=" + path, "NONE", "Y", null));

            Assert.Equal(new[] { "NONE", "Label,Level 255,Level 128", "Y," + string.Join(",", readings.Select(p => p.Y.ToString(CultureInfo.InvariantCulture))), "" }, File.ReadAllLines(path));
            // With no file given, DataSave returns false.
            Assert.False(export.DataSave(history, true, "", "NONE", "Y", null));
        }

        [Fact]
        public void FieldValueFollowsTheLastMeasurement()
        {
            // The field shows the latest measurement, which is level 128 after setup.
            IFieldValue luminance = history.calContext.GetPropertyValue("Y");
            int changes = 0;
            luminance.PropertyChanged += (s, e) => changes++;
            Assert.Equal(MeasureDataPoint.Format(readings[1].Y), luminance.ValueAsString);

            // Adding level 255 again makes it the latest, which changes the text and raises
            // PropertyChanged.
            history.calContext.AddMeasurement(RunType.NONE, readings[0]);

            Assert.Equal(MeasureDataPoint.Format(readings[0].Y), luminance.ValueAsString);
            Assert.True(changes > 0);
            Assert.True(luminance.ReadOnly);
        }

        [Fact]
        public void UserFieldsRefuseValuesOfAnotherKindAndSaveWithTheWorkflow()
        {
            UserFieldSource fields = app.CurrentWorkflow.UserFieldSource;
            var count = new NumericUserField("Count");
            var list = new MultiValueUserField("Mode");
            list.ValueOptions.Add("Cinema");
            fields.UserFields.Add(count);
            fields.UserFields.Add(list);

            IFieldValue countValue = fields.GetPropertyValue("Count");
            // "12.5" is accepted; "twelve" is refused and leaves the value at 12.5.
            countValue.ValueAsString = "12.5";
            countValue.ValueAsString = "twelve";
            ((IFieldValueFromList)fields.GetPropertyValue("Mode")).ValueObj = "Cinema";

            Assert.Equal("12.5", count.Value);
            Assert.Equal(new[] { "Count", "Mode" }, fields.PropertyNames);
            string path = Path.GetTempFileName();
            // Writing and reading the workflow keeps the values, the list options and the list
            // field's type.
            WorkflowLoadSave.WriteWorkflow(app.CurrentWorkflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
            UserFieldSource loaded = WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.XML_Workflow).UserFieldSource;
            Assert.Equal(new[] { "12.5", "Cinema" }, loaded.UserFields.Select(f => f.Value));
            Assert.Equal(new[] { "Cinema" }, ((MultiValueUserField)loaded.UserFields[1]).ValueOptions);
            Assert.Equal(DataFieldTypes.SelectionList, loaded.GetPropertyValue("Mode").ValueType);
        }
    
        [Fact]
        public void EcdisCheckPassesOnlyColoursWithinToleranceOfTheirTargets()
        {
            // Reading 0 targets its own XYZ, while reading 1, the grey, targets the white, so only
            // the first is within tolerance.
            readings[0].SetTarget(readings[0].X, readings[0].Y, readings[0].Z);
            readings[1].SetTarget(readings[0].X, readings[0].Y, readings[0].Z);
            var check = new ECDIS_CheckWindow();
            Layout layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            // Before the window joins a layout it has no results and does not pass.
            Assert.False(check.AllPass);

            layout.ChildWindows.Add(check);

            Assert.Equal(new[] { true, false }, check.Results.Select(r => r.Pass));
            Assert.Equal(0, check.Results[0].dE_Target.dE76_LUV, 6);
            Assert.False(check.AllPass);
            // Removing the failing measurement makes the window evaluate again, this time to a
            // pass.
            history.calContext.CurrentDataset.Measurements.RemoveAt(1);
            Assert.True(check.AllPass);
        }
    
        [Fact]
        public void GridPivotsTheDataAndKeepsItsRowOrderAndFilterInTheWorkflowFile()
        {
            Layout layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            var grid = new DatagridWindow();
            layout.ChildWindows.Add(grid);
            DataGridProperty rows = grid.DataGridProp;
            System.Data.DataTable table = rows.TableManager.PivotTable;
            // The pivot puts one column per measurement label after Key and Name, and one row per
            // quantity.
            Assert.Equal(new[] { "Key", "Name", "Level 255", "Level 128" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            // Cell values are rounded to four decimals.
            Assert.Equal(System.Math.Round(readings[1].Y, 4), table.Rows[1]["Level 128"]);

            // The move and the delete change the row order. That order is then kept when a new
            // measurement rebuilds the table with a fifth column.
            rows.MoveRow(table.DefaultView[1], true);
            rows.DeleteRow(rows.TableManager.PivotTable.DefaultView[2], true);
            history.calContext.AddMeasurement(RunType.NONE, readings[0]);

            table = rows.TableManager.PivotTable;
            Assert.Equal(new[] { "Y", "X", "x" }, table.Rows.Cast<System.Data.DataRow>().Take(3).Select(r => r["Key"]));
            Assert.Equal(5, table.Columns.Count);
            string path = Path.GetTempFileName();
            WorkflowLoadSave.WriteWorkflow(app.CurrentWorkflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
            var loaded = (DatagridWindow)WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.XML_Workflow).LayoutCategories[0].Layouts[0].ChildWindows[0];
            // The selected row names are written with the workflow and read back equal.
            Assert.Equal(rows.SelectedRowNames, loaded.DataGridProp.SelectedRowNames);
        }
    
        [Fact]
        public void CrossCheckComparesEveryTwoPointsAndFollowsNewOnes()
        {
            var check = new DeltaE_CrossCheckWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(check);
            // Cell [i, j] holds the difference between measurements i and j, so the diagonal is 0
            // and white against grey is well above 1.
            Assert.Equal(0, check.ComparisionArray[1, 1].dE.dE2000, 9);
            Assert.True(check.ComparisionArray[0, 1].dE.dE2000 > 1);

            // A third measurement equal to the first widens the array to three columns, with zero
            // difference between 0 and 2.
            history.calContext.AddMeasurement(RunType.NONE, readings[0]);

            Assert.Equal(3, check.ComparisionArray.GetLength(1));
            Assert.Equal(0, check.ComparisionArray[0, 2].dE.dE2000, 9);
            // dE 2000 is the starting sub type.
            Assert.Equal(ChartSubType.dE_2000, check.SubTypeProps.SelectedSubType);
        }
    
        [Fact]
        public void DataFieldShowsTheChosenQuantityOfItsLayoutAndKeepsTheChoiceWhenSaved()
        {
            var field = new DataFieldWindow();
            int rebuilds = 0;
            field.UpdateVisualsRequest += (s, e) => rebuilds++;
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(field);
            // The chooser starts on the DATA_SET provider.
            DataProviderSource data = field.FieldChooserProp.MyDataSource;
            Assert.Equal("DATA_SET", data.ProviderName);

            // Picking Y makes the window show the latest Y and ask for its visuals to be rebuilt.
            data.CurrentPropertyName = data.PropertyNames.Single(n => n.Key == "Y");

            Assert.Equal(MeasureDataPoint.Format(readings[1].Y), field.CurrentDataField.ValueAsString);
            Assert.True(rebuilds > 0);
            string path = Path.GetTempFileName();
            WorkflowLoadSave.WriteWorkflow(app.CurrentWorkflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
            var loaded = (DataFieldWindow)WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.XML_Workflow).LayoutCategories[0].Layouts[0].ChildWindows[0];
            // The chosen property name is saved and restored.
            Assert.Equal("Y", loaded.FieldChooserProp.PropertyName);
        }
    
        /// <summary>
        /// Builds a check comparing the latest Y of the layout's data with fixed text; the caller
        /// sets the operator and that text.
        /// </summary>
        private PassFailDataFieldEvaluator LuminanceCheck(CompareOperators compare, string value)
        {
            Layout layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            var check = new PassFailDataFieldEvaluator(app, app.CurrentWorkflow, layout, null) { Operator = compare, StaticValue = value };
            DataProviderSource data = check.LeftFieldContext.FieldChooserProp.MyDataSource;
            data.CurrentPropertyName = data.PropertyNames.Single(n => n.Key == "Y");
            return check;
        }

        [Fact]
        public void PassFailCheckComparesTheFieldOfTheLatestDataNumerically()
        {
            // The latest Y is about 50.2 after setup, so "greater than 60" fails.
            PassFailDataFieldEvaluator check = LuminanceCheck(CompareOperators.Greater, "60");
            Assert.False(check.IsTrue);

            // With level 255 latest, Y ≈ 100.02 passes.
            history.calContext.AddMeasurement(RunType.NONE, readings[0]);

            Assert.True(check.IsTrue);
            // Against the field X instead, ≈ 95.04, Y is still greater.
            check.IsStaticValue = false;
            DataProviderSource right = check.RightFieldContext.FieldChooserProp.MyDataSource;
            right.CurrentPropertyName = right.PropertyNames.Single(n => n.Key == "X");
            Assert.True(check.IsTrue);
            // Numbers compare as numbers, so "10" is not less than "9", while text that is not
            // numeric compares as text.
            Assert.True(LogicHelper.Compare("b", CompareOperators.Greater, "a"));
            Assert.False(LogicHelper.Compare("10", CompareOperators.Less, "9"));
        }

        [Fact]
        public void StatementTreeJoinsChecksRebuildsFromItsSavedFormAndDrivesThePassFailWindow()
        {
            var window = new PassFailWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);
            // Y < 60 and Y > 60 cannot both hold, so the tree is false until its operator becomes
            // OR.
            var tree = new LogicComparision(window.ChildContext, LuminanceCheck(CompareOperators.Less, "60"), LuminanceCheck(CompareOperators.Greater, "60"));
            Assert.False(tree.IsTrue);
            tree.Operator = LogicOperators.OR;
            // The right branch is replaced by a nested node holding a copy of the old right check
            // and a check for Y == 0.
            var inner = new LogicComparision(window.ChildContext, tree.RightObj.Copy(), LuminanceCheck(CompareOperators.Equal, "0"));
            tree.RightObj = inner;

            LogicComparision parent;
            // The search walks the tree and returns the node whose left side is the given check.
            Assert.True(LogicHelper.TryFindParentComparer(tree, inner.LeftObj, out parent));
            Assert.Same(inner, parent);
            // The tree is rebuilt from its saved node; with Y ≈ 50.2 the left check Y < 60 holds,
            // so the OR is true.
            var rebuilt = (LogicComparision)LogicHelper.BuildLogicComponent(tree.GetSavedPropertyNode(), window.ChildContext);
            Assert.Equal(LogicOperators.OR, rebuilt.Operator);
            Assert.Equal("60", ((PassFailDataFieldEvaluator)rebuilt.LeftObj).StaticValue);
            Assert.True(rebuilt.IsTrue);

            // With no statement the window has no result, while a new visibility property starts
            // from a statement that is true.
            Assert.Null(window.Result);
            Assert.True(new VisibilityBoolLogicProperty().Statement.IsTrue);
            // The window gets a copy of Y > 60, which is false on grey and true once white is
            // added.
            window.StatementProp.Statement = ((LogicComparision)rebuilt.RightObj).LeftObj.Copy();
            Assert.False(window.Result);
            history.calContext.AddMeasurement(RunType.NONE, readings[0]);
            Assert.True(window.Result);
        }

        [Fact]
        public void LogicActionPicksTheFirstClauseThatHoldsAndIsSavedWithItsField()
        {
            var field = new DataFieldWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(field);
            LogicActionClauses clauses = field.ConditionalActionProperty.LogicActions;
            // If Y > 60 go next, else if Y > 40 go back, otherwise clear the data.
            clauses.IfClause.Condition.Statement = LuminanceCheck(CompareOperators.Greater, "60");
            clauses.IfClause.ActionString = "Workflow.Next()";
            clauses.AddElseIfClause();
            clauses.ElseIfClauses[0].Condition.Statement = LuminanceCheck(CompareOperators.Greater, "40");
            clauses.ElseIfClauses[0].ActionString = "Workflow.Previous()";
            clauses.ElseClause.ActionString = "DataSet.ClearData()";

            // With grey, Y ≈ 50.2, only the else-if holds.
            Assert.Equal("Workflow.Previous()", field.ConditionalActionProperty.LogicActionString);
            history.calContext.AddMeasurement(RunType.NONE, readings[0]);
            Assert.Equal("Workflow.Next()", field.ConditionalActionProperty.LogicActionString);
            // With no if statement and no else-if clause, the else action is chosen.
            clauses.IfClause.Condition.Statement = null;
            clauses.RemoveElseIfClause(clauses.ElseIfClauses[0]);
            Assert.Equal("DataSet.ClearData()", field.ConditionalActionProperty.LogicActionString);

            clauses.IfClause.Condition.Statement = LuminanceCheck(CompareOperators.NotEqual, "5");
            string path = Path.GetTempFileName();
            WorkflowLoadSave.WriteWorkflow(app.CurrentWorkflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
            var loaded = (DataFieldWindow)WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.XML_Workflow).LayoutCategories[0].Layouts[0].ChildWindows[0];
            // The saved if statement is compared by its node text after reading back.
            Assert.Equal(clauses.IfClause.Condition.StatementNode.ToString(), loaded.ConditionalActionProperty.LogicActions.IfClause.Condition.StatementNode.ToString());
            Assert.Equal("DataSet.ClearData()", loaded.ConditionalActionProperty.LogicActions.ElseClause.ActionString);
        }
    
        [Fact]
        public void ListFieldRunsItsActionsWhenAValueIsPicked()
        {
            var mode = new MultiValueUserField("Mode");
            mode.ValueOptions.Add("Cinema");
            app.CurrentWorkflow.UserFieldSource.UserFields.Add(mode);
            var field = new DataFieldWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(field);
            DataProviderProperty chooser = field.FieldChooserProp;
            // Switches the chooser to the user fields provider, then picks the list field.
            chooser.MyDataSource = chooser.Providers.Single(p => p.ProviderName == "USER_FIELDS");
            chooser.MyDataSource.CurrentPropertyName = chooser.MyDataSource.PropertyNames.Single(n => n.Key == "Mode");
            ActionLogicBaseProperty actions = field.ConditionalActionProperty;
            actions.PreLogicAction = "Workflow.ToggleShowGrid()";
            actions.LogicActions.ElseClause.ActionString = "Workflow.ToggleDesignMode()";
            // The grid flag is read first, so the toggle can be checked afterwards.
            bool grid = app.CurrentWorkflow.ShowGridProp.IsRequested;

            // As the list's selection handler (ComboBoxOptionSelected) picks and runs them.
            var list = Assert.IsType<BoundMultiObjFieldValue>(field.CurrentDataField);
            // Picking the value sets the user field.
            list.ValueObj = "Cinema";
            CalAppContext context = field.ContainingWorkflow.MainAppContext;
            // The pre action toggles the grid. The logic string comes from the else clause, since
            // no if statement is set, and toggles design mode.
            foreach (string step in new[] { actions.PreLogicAction, actions.LogicActionString, actions.PostLogicAction })
                AppActions.PerformAction(step, context, context.CurrentIOContext);

            Assert.Equal("Cinema", mode.Value);
            Assert.NotEqual(grid, app.CurrentWorkflow.ShowGridProp.IsRequested);
            Assert.True(app.CurrentWorkflow.DesignModeProp.IsRequested);
        }

        [Fact]
        public void ExportSettingsKeepTheirChoicesAsXmlAttributes()
        {
            // "Bogus" names no run type and is dropped, the other names parse to their values, and
            // lower-case "csv" maps to CSV.
            var settings = new XML_DataExportSettings { SelectedDataTypes_XML = "BASE,Bogus,Meter", Delimeter_XML = "Tab", CurrentExportFormat_XML = "csv" };
            Assert.Equal(new[] { RunType.BASE, RunType.Meter }, settings.SelectedDataTypes);
            // A new settings object starts with the comma delimiter.
            Assert.Equal(CSV_DelimeterOptions.Comma, new XML_DataExportSettings().Delimeter);
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(XML_DataExportSettings));
            var text = new StringWriter();

            // The _XML string properties carry the choices through the serializer.
            serializer.Serialize(text, settings);
            var loaded = (XML_DataExportSettings)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal(CSV_DelimeterOptions.Tab, loaded.Delimeter);
            Assert.Equal(DataExportFormat.CSV, loaded.CurrentExportFormat);
            Assert.Equal(settings.SelectedDataTypes, loaded.SelectedDataTypes);
        }
    }
}
