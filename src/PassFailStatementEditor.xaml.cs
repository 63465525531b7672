/*
 * Modal editor for a pass/fail logic tree built from PassFailDataFieldEvaluator leaves joined by
 * LogicComparision nodes. The constructor rebuilds two separate objects from the given statement's
 * saved property node: _Statement, which is handed back to the caller, and EditingStatement, which
 * is bound to the UI. Routed add and remove events from nested StatementEditor controls reshape
 * EditingStatement. Save serializes the edited tree into a fresh _Statement, while Cancel keeps
 * the rebuilt original. RetrieveFinalStatement passes _Statement to the caller, and Dispose
 * releases whatever the window still holds.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for PassFailStatementEditor.xaml
    /// </summary>
    public partial class PassFailStatementEditor : System.Windows.Window, INotifyPropertyChanged, IPassFailStatementEditor, IDisposable
    {
		ChildWindowBaseVM ownerContext;
        public ILogicComponent _EditingStatement;
		ILogicComponent _Statement;
        /// <summary>
        /// Set once Dispose has run on either path, so any later Dispose call returns at once.
        /// </summary>
        bool _disposed = false;

        public event PropertyChangedEventHandler PropertyChanged;

		public PassFailStatementEditor(ILogicComponent originalStatement, ChildWindowBaseVM context)
        {
			//these 2 lines must come before InitComponents otherwise menu stays attached to the main window
            Owner = Application.Current.MainWindow;
            MaxHeight = Util.GetScreenWorkingAreaHeight(Owner);

            InitializeComponent();
			ownerContext = context;
			// Works on an object rebuilt from the saved property node rather than on
			// originalStatement itself.
			_Statement = LogicHelper.BuildLogicComponent(originalStatement.GetSavedPropertyNode(), ownerContext);

			// A second rebuild gives the UI its own tree, so edits made before Cancel do not reach
			// _Statement. If that rebuild returns null, an empty evaluator with a null saved state
			// is edited instead.
			var myStatement = LogicHelper.BuildLogicComponent(_Statement.GetSavedPropertyNode(), ownerContext);
			if(null != myStatement)
			{
				this.EditingStatement = myStatement;
			}
			else
			{
				this.EditingStatement = new PassFailDataFieldEvaluator(ownerContext.TheAppContext, ownerContext.ParentWorkflow, ownerContext.ContainingComponent, null);
			}

            // The window is its own DataContext, so the XAML binds to EditingStatement and follows
            // its PropertyChanged notifications.
            this.DataContext = this;
            
        }

		public ILogicComponent EditingStatement
		{
			get
			{
				return _EditingStatement;
			}
			private set
			{
				if (_EditingStatement != value)
				{
					_EditingStatement = value;
					OnPropertyChanged("EditingStatement");
				}
			}
		}

		public ILogicComponent RetrieveFinalStatement()
		{
			// The field is cleared after it is read, so Dispose will not dispose the statement the
			// caller now holds. A second call returns null.
			var _Temp = _Statement;
			_Statement = null;
			return _Temp;
		}

        public void Cancel()
        {
			// _Statement is left as it was built in the constructor, so the caller retrieves the
			// unedited copy.
			this.DialogResult = false;
            this.Close();
        }

        public void Save()
        {
			this.DialogResult = true;
            // The edited tree is serialized and rebuilt, so the returned statement is separate
            // from the one still bound to the UI. The old _Statement is disposed before it is
            // replaced.
            var newNode = EditingStatement.GetSavedPropertyNode();
			if(null != _Statement)
			{
				((IDisposable)_Statement).Dispose();
			}
			_Statement = LogicHelper.BuildLogicComponent(newNode, ownerContext);
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

		void AddNewLogic(object sender, RoutedEventArgs e)
		{

			// Handles the bubbling AddCompareLogic event. OriginalSource is the StatementEditor
			// whose Add button was clicked.
			object obj = e.OriginalSource;
			if(obj is StatementEditor)
			{
				StatementEditor editor = obj as StatementEditor;
				//if the originalsource is the outer statement then build off the original source
				if(editor.PassFailStatement ==EditingStatement)
				{
					// The clicked leaf is the whole tree, so the root is replaced by a new
					// comparison that joins the current root with a fresh, empty evaluator.
					var LogicCompare = new LogicComparision(ownerContext, EditingStatement, new PassFailDataFieldEvaluator(ownerContext.TheAppContext,
                                                                                                                            ownerContext.ParentWorkflow,
                                                                                                                            ownerContext.ContainingComponent,
                                                                                                                            new ChildWindowSaved())
                                                                                                                            ) as LogicComponentBase;
					EditingStatement = LogicCompare;
				}
				else
				{
					//find out if the originalSource is the left or right object
					LogicComparision myParent;
					// Otherwise the clicked leaf is replaced, in its parent's slot, by a new
					// comparison of a copy of that leaf and a new empty operand. With root C(A,
					// B), adding at B gives C(A, N(copy of B, new)). If no parent comparer is
					// found, nothing changes.
					if(LogicHelper.TryFindParentComparer(EditingStatement, 
						editor.PassFailStatement, out myParent))
					{
						LogicComparision newCompare = new LogicComparision(ownerContext);
						PassFailDataFieldEvaluator newOperand = new PassFailDataFieldEvaluator(ownerContext.TheAppContext,
                                                                                            ownerContext.ParentWorkflow,
                                                                                            ownerContext.ContainingComponent,
                                                                                            new ChildWindowSaved());
						newCompare.LeftObj = editor.PassFailStatement.Copy();
						newCompare.RightObj = newOperand;

						if(editor.PassFailStatement == myParent.LeftObj)
						{
							myParent.LeftObj = newCompare;
						}
						else
						{
							myParent.RightObj = newCompare;
						}
					}
				}
			}
			// The event is marked handled in every case, so it stops bubbling at this window.
			e.Handled = true;
		}

		void RemoveLogic(object sender, RoutedEventArgs e)
		{
			object obj = e.OriginalSource;
			if(obj is StatementEditor)
			{
				PassFailDataFieldEvaluator theStatement = (obj as StatementEditor).PassFailStatement;
				LogicComparision myParent;
				// If no parent comparer is found, the tree is left unchanged.
				if(LogicHelper.TryFindParentComparer(EditingStatement, 
						theStatement, out myParent))
				{
					//if the parent is the outermost one then just make the other value the originalsource

					if(myParent == EditingStatement)
					{
						// Root case: with root C(A, B), removing A makes the root a copy of B. The
						// removed slot is cleared before A and C are disposed.
						if (myParent.LeftObj == theStatement)
						{
							EditingStatement = myParent.RightObj.Copy();
							myParent.LeftObj = null;
						}
						else
						{
							EditingStatement = myParent.LeftObj.Copy();
							myParent.RightObj = null;
						}
						((CalBinding.SimpleDependencyObject)theStatement).Dispose();
						myParent.Dispose();
					}
					else
					{
						//find the parent of the parent
						LogicComparision myParentsParent;
						if(LogicHelper.TryFindParentComparer(EditingStatement, 
						myParent, out myParentsParent))
						{
						
							PassFailDataFieldEvaluator newOperand = new PassFailDataFieldEvaluator(ownerContext.TheAppContext,
                                                                                                    ownerContext.ParentWorkflow,
                                                                                                    ownerContext.ContainingComponent,
                                                                                                    new ChildWindowSaved());
							//which value is the statement we're removing in our parent.
							ILogicComponent otherValue = (myParent.LeftObj == theStatement ? myParent.RightObj : myParent.LeftObj);

							// Deeper case: the grandparent slot that held the parent receives a
							// copy of the sibling. For example, G(C(A, B), D) with A removed
							// becomes G(copy of B, D), and A and C are disposed.
							if(myParentsParent.LeftObj == myParent)
							{
								myParentsParent.LeftObj = otherValue.Copy();
							}
							else
							{
								//this is the parent's right value
								myParentsParent.RightObj = otherValue.Copy();
							}
							
							((CalBinding.SimpleDependencyObject)theStatement).Dispose();
							myParent.Dispose();
						}
					}
					


				}
			}
			e.Handled = true;
		}

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            // Hides Window.ShowDialog with a version that reports the result as a WinForms
            // DialogResult, converted by Util.Convert_WPF_ShowDiaglog.
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            try
            {
                // Only an explicit Dispose releases the statements. The finalizer path only drops
                // the references.
                if (disposing)
                {
                    ((IDisposable)EditingStatement)?.Dispose();
                    ((IDisposable)_Statement)?.Dispose();
                }
            }
            catch(Exception e)
            {
                // Failures while disposing are logged rather than thrown, and the finally block
                // still clears both references and marks the window disposed.
                AppLogger.WriteExceptionMessage(e);
            }
            finally
            {
                EditingStatement = null;
                _Statement = null;
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~PassFailStatementEditor()
        {
            Dispose(false);
        }
    }
}
