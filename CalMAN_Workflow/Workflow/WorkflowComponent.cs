using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// An entry of a workflow's tree: the workflow itself, a layout category, a layout or
    /// report, a data history or report page. It has a title, help, properties and its place in
    /// the tree.
    /// </summary>
    public partial class WorkflowComponent : SimpleDependencyObject, IActivate
    {
        private TitleProperty titleProp = new TitleProperty();
        private ReadOnlyObservableCollection<PropertiesControlVM> propertyList;
        private BasicHelpContent helpContent;

        public TitleProperty TitleProp
        {
            get { return titleProp; }
            set { titleProp = value ?? new TitleProperty(); }
        }

        /// <summary>
        /// The saved form of the help; null until help is first asked for.
        /// </summary>
        public HelpContent_ElementBase_XML Help { get; set; }

        /// <summary>
        /// Help is saved once it holds text or topics, so reading it changes no design.
        /// </summary>
        public bool ShouldSerializeHelp()
        {
            return Help != null && !Help.IsEmpty;
        }

        /// <summary>
        /// The entry that holds this one (null for a workflow, or before it is added).
        /// </summary>
        [XmlIgnore]
        public WorkflowComponent Parent { get; internal set; }

        /// <summary>
        /// The workflow (or report workflow) this entry belongs to.
        /// </summary>
        public WorkflowBase ParentWorkflow
        {
            get
            {
                WorkflowComponent component = this;
                while (component != null && !(component is WorkflowBase))
                {
                    component = component.Parent;
                }
                return component as WorkflowBase;
            }
        }

        /// <summary>
        /// The context whose current workflow this entry belongs to, or null.
        /// </summary>
        public CalAppContext MainAppContext
        {
            get
            {
                WorkflowBase workflow = ParentWorkflow;
                return workflow == null ? null : workflow.AppContext;
            }
        }

        public string ElementName
        {
            get { return TitleProp.Title; }
        }

        [XmlIgnore]
        public ReadOnlyObservableCollection<PropertiesControlVM> PropertyList
        {
            get { return propertyList ?? (propertyList = new ReadOnlyObservableCollection<PropertiesControlVM>(new ObservableCollection<PropertiesControlVM>(GetProperties()))); }
        }

        [XmlIgnore]
        public IHelpContent HelpContent
        {
            get { return helpContent ?? (helpContent = new BasicHelpContent(Help ?? (Help = new HelpContent_ElementBase_XML()))); }
        }

        /// <summary>
        /// The property view models of PropertyList; derived entries add theirs.
        /// </summary>
        protected virtual IEnumerable<PropertiesControlVM> GetProperties()
        {
            yield return TitleProp;
        }

        /// <summary>
        /// Selects this entry in its workflow (with its layout and category) and makes it the
        /// active element.
        /// </summary>
        public void _Select()
        {
            if (Parent != null)
            {
                Parent.SelectChild(this);
            }
            CalAppContext context = MainAppContext;
            if (context != null)
            {
                context.ActiveElement = this;
            }
        }

        /// <summary>
        /// Makes child the selected entry under this one, and this one selected in turn.
        /// </summary>
        protected internal virtual void SelectChild(WorkflowComponent child)
        {
            if (Parent != null)
            {
                Parent.SelectChild(this);
            }
        }

        /// <summary>
        /// Clears the measured data held under this entry.
        /// </summary>
        public virtual void ClearData()
        {
        }

        /// <summary>
        /// This entry in its saved form. Only Full keeps the data histories; a restored layout
        /// without any starts with one empty history.
        /// </summary>
        public XElement GetSaveData(WorkflowSaveRestoreTypes saveType)
        {
            XElement data = WorkflowLoadSave.ToXml(this);
            if (saveType != WorkflowSaveRestoreTypes.Full)
            {
                data.Descendants("DataHistory").Remove();
            }
            return data;
        }

        /// <summary>
        /// A new entry made from saved data.
        /// </summary>
        internal static T FromSaveData<T>(XElement data) where T : WorkflowComponent
        {
            var component = (T)WorkflowLoadSave.FromXml(typeof(T), data);
            component.OnRestored();
            return component;
        }

        /// <summary>
        /// Called once an entry is made from saved data or created: completes and selects its
        /// children.
        /// </summary>
        protected internal virtual void OnRestored()
        {
        }

        /// <summary>
        /// Marks the data of the workflow as changed.
        /// </summary>
        protected void DataChanged()
        {
            var workflow = ParentWorkflow as Workflow;
            if (workflow != null)
            {
                workflow.IsDataDirty = true;
            }
        }

        /// <summary>
        /// Removes an item and returns what is to be selected after: the one selected before,
        /// or, when that was the item, its neighbour.
        /// </summary>
        protected static T Remove<T>(ObservableCollection<T> list, T item, T selected) where T : class
        {
            int index = list.IndexOf(item);
            if (index < 0)
            {
                return selected;
            }
            list.RemoveAt(index);
            if (item != selected)
            {
                return selected;
            }
            return list.Count == 0 ? null : list[Math.Min(index, list.Count - 1)];
        }

        /// <summary>
        /// Moves an item step places, when it stays within the list.
        /// </summary>
        protected static void Move<T>(ObservableCollection<T> list, T item, int step)
        {
            int index = list.IndexOf(item);
            if (index >= 0 && index + step >= 0 && index + step < list.Count)
            {
                list.Move(index, index + step);
            }
        }
    }

    /// <summary>
    /// A list of entries or child windows that tells each item which entry holds it.
    /// </summary>
    internal class OwnedCollection<T> : ObservableCollection<T> where T : class
    {
        private readonly WorkflowComponent owner;

        public OwnedCollection(WorkflowComponent owner)
        {
            this.owner = owner;
        }

        private void Attach(T item, bool add)
        {
            var component = item as WorkflowComponent;
            if (component != null)
            {
                component.Parent = add ? owner : null;
            }
            var window = item as ChildWindow;
            if (window != null)
            {
                window.OwnerList = add ? this as ObservableCollection<ChildWindow> : null;
                window.WorkflowParent = add ? owner : null;
            }
        }

        protected override void InsertItem(int index, T item)
        {
            Attach(item, true);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            Attach(this[index], false);
            Attach(item, true);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Attach(this[index], false);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                Attach(item, false);
            }
            base.ClearItems();
        }
    }
}
