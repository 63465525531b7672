using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalAppPlatform;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A workflow: layout categories holding the layouts (pages) the user works through, with
    /// the design-mode options and the design lock.
    /// </summary>
    [XmlRoot("Workflow")]
    public partial class Workflow : WorkflowBase
    {
        public static readonly SimpleDependencyProperty SelectedCategoryProperty = SimpleDependencyProperty.Register("SelectedCategory", typeof(LayoutCategory), typeof(Workflow));
        public static readonly SimpleDependencyProperty SnapGridLengthProperty = SimpleDependencyProperty.Register("SnapGridLength", typeof(double), typeof(Workflow), null, null, 20.0);

        private readonly ObservableCollection<LayoutCategory> categories;
        private readonly CheckBoxProperty designModeProp = new CheckBoxProperty(CheckBoxTypes.DesignMode);
        private readonly CheckBoxProperty showGridProp = new CheckBoxProperty(CheckBoxTypes.ShowGrid);
        private readonly CheckBoxPropertyContainer optionsProp;
        private LockPositionProperty lockPosProp = new LockPositionProperty();
        private WorkflowVersionProperty versionProp = new WorkflowVersionProperty();
        private string savedDesign;

        public Workflow()
        {
            categories = new OwnedCollection<LayoutCategory>(this);
            optionsProp = new CheckBoxPropertyContainer(designModeProp, showGridProp);
            designModeProp.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsRequested")
                {
                    foreach (ChildWindow window in GetAllChildWindows())
                    {
                        window.NotifyDesignModeChanged();
                    }
                }
            };
        }

        /// <summary>
        /// A workflow with one category holding one layout.
        /// </summary>
        internal static Workflow CreateNew(string title)
        {
            var workflow = new Workflow { TitleProp = new TitleProperty(title) };
            workflow.AddNewLayoutCategory();
            workflow.MarkSaved();
            return workflow;
        }

        public ObservableCollection<LayoutCategory> LayoutCategories
        {
            get { return categories; }
        }

        [XmlIgnore]
        public LayoutCategory SelectedCategory
        {
            get { return (LayoutCategory)GetValue(SelectedCategoryProperty); }
            set { SetValue(SelectedCategoryProperty, value); }
        }

        public LockPositionProperty LockPosProp
        {
            get { return lockPosProp; }
            set { lockPosProp = value ?? new LockPositionProperty(); }
        }

        public WorkflowVersionProperty VersionProp
        {
            get { return versionProp; }
            set { versionProp = value ?? new WorkflowVersionProperty(); }
        }

        /// <summary>
        /// Design mode: child windows are arranged and edited rather than used. Set through
        /// CalAppContext.HandleUserRequestedDesignMode.
        /// </summary>
        public CheckBoxProperty DesignModeProp
        {
            get { return designModeProp; }
        }

        public CheckBoxProperty ShowGridProp
        {
            get { return showGridProp; }
        }

        /// <summary>
        /// Whether moved and sized child windows snap to the design grid.
        /// </summary>
        [XmlIgnore]
        public bool SnapToGrid { get; set; }

        /// <summary>
        /// The spacing of the design grid.
        /// </summary>
        [XmlIgnore]
        public double SnapGridLength
        {
            get { return (double)GetValue(SnapGridLengthProperty); }
            set { SetValue(SnapGridLengthProperty, value); }
        }

        public CheckBoxPropertyContainer OptionsProp
        {
            get { return optionsProp; }
        }

        public bool IsInDesignMode
        {
            get { return designModeProp.IsRequested; }
        }

        /// <summary>
        /// Whether measured data changed since the workflow was loaded or saved with its data.
        /// </summary>
        [XmlIgnore]
        public bool IsDataDirty { get; set; }

        /// <summary>
        /// Whether the design differs from the one last loaded or saved.
        /// </summary>
        public bool IsWorkflowDirty()
        {
            return savedDesign != GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow).ToString();
        }

        /// <summary>
        /// Takes the current design as the saved one.
        /// </summary>
        internal void MarkSaved()
        {
            savedDesign = GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow).ToString();
        }

        public void AddNewLayoutCategory()
        {
            var category = new LayoutCategory { TitleProp = new TitleProperty(Localizer.LOC("NEW_CATEGORY")) };
            category.AddNewLayout();
            Add(category);
        }

        public void AddNewLayoutCategory(XElement saveData)
        {
            Add(FromSaveData<LayoutCategory>(saveData));
        }

        /// <summary>
        /// Adds a category; the first one of an empty workflow becomes its selected one.
        /// </summary>
        private void Add(LayoutCategory category)
        {
            categories.Add(category);
            if (SelectedCategory == null)
            {
                SelectedCategory = category;
            }
        }

        public void RemoveLayoutCategory(LayoutCategory category)
        {
            SelectedCategory = Remove(categories, category, SelectedCategory);
        }

        public void MoveUp(LayoutCategory category)
        {
            Move(categories, category, -1);
        }

        public void MoveDown(LayoutCategory category)
        {
            Move(categories, category, 1);
        }

        /// <summary>
        /// Finds the data history whose data is context: the indexes of its category, layout
        /// and history, and their titles as the index's text.
        /// </summary>
        public bool TryFindIndex(IContextInfo context, out WorkflowContextIndex index)
        {
            for (int c = 0; c < categories.Count; c++)
            {
                for (int l = 0; l < categories[c].Layouts.Count; l++)
                {
                    Layout layout = categories[c].Layouts[l];
                    for (int h = 0; h < layout.History.Count; h++)
                    {
                        var history = layout.History[h] as DataHistory;
                        if (context != null && history != null && ReferenceEquals(history.calContext, context))
                        {
                            index = new WorkflowContextIndex(c, l, h, categories[c].TitleProp.Title + "/" + layout.TitleProp.Title + "/" + history.TitleProp.Title);
                            return true;
                        }
                    }
                }
            }
            index = new WorkflowContextIndex();
            return false;
        }

        /// <summary>
        /// The layout titled layoutTitle in the category titled categoryTitle, or null.
        /// </summary>
        internal Layout FindLayout(string categoryTitle, string layoutTitle)
        {
            return categories.Where(c => c.TitleProp.Title == categoryTitle).SelectMany(c => c.Layouts).FirstOrDefault(l => l.TitleProp.Title == layoutTitle);
        }

        /// <summary>
        /// The layout step places from the selected one, counting through all categories, or
        /// null past either end.
        /// </summary>
        internal Layout NeighbourLayout(int step)
        {
            List<Layout> layouts = categories.SelectMany(c => c.Layouts).ToList();
            int index = layouts.IndexOf(SelectedCategory == null ? null : SelectedCategory.SelectedLayout) + step;
            return index >= 0 && index < layouts.Count ? layouts[index] : null;
        }

        public override IEnumerable<ChildWindow> GetAllChildWindows()
        {
            return categories.SelectMany(c => c.Layouts).SelectMany(l => l.ChildWindows);
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new PropertiesControlVM[] { versionProp, optionsProp, lockPosProp });
        }

        protected internal override void SelectChild(WorkflowComponent child)
        {
            SelectedCategory = child as LayoutCategory;
        }

        protected internal override void OnRestored()
        {
            foreach (LayoutCategory category in categories)
            {
                category.OnRestored();
            }
            SelectedCategory = categories.FirstOrDefault();
        }
    }

    /// <summary>
    /// Where a data history sits in a workflow: the indexes of its category, layout and history.
    /// </summary>
    public struct WorkflowContextIndex
    {
        public readonly int Index1;
        public readonly int Index2;
        public readonly int Index3;
        private readonly string path;

        public WorkflowContextIndex(int index1, int index2, int index3, string path)
        {
            Index1 = index1;
            Index2 = index2;
            Index3 = index3;
            this.path = path;
        }

        /// <summary>
        /// The titles of category, layout and history, separated by '/'.
        /// </summary>
        public override string ToString()
        {
            return path ?? string.Empty;
        }
    }
}
