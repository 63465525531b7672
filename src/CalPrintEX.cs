/*
 * Turns report history pages into WPF fixed documents and sends them to a printer or to PDF files.
 * BuildReportDoc is the shared first step: it wraps each visible page in nested canvases inside a
 * FixedPage, and the public entry points store the result in mainAppContext.FixedDoc while the job
 * runs. Before printing, UpdateDocForMargin rescales each page to the chosen printer's imageable
 * area, which depends on the canvas nesting that BuildReportDoc builds. The PDF paths instead hand
 * the document to DoSaveReportAsPDF, which serializes it to XPS in memory and converts that to
 * PDF. PrintReport and both SaveReportAsPDF overloads release the page contents afterwards and set
 * FixedDoc back to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using System.Printing; 
using System.IO.Packaging;
using System.IO;
using CalMAN_Workflow;
using System.Windows.Media;
using CalAppPlatform;
using System.Windows.Forms;
using System.Threading;

namespace CalUI
{
    /// <summary>
    /// Stateless helpers; the only state carried between calls is mainAppContext.FixedDoc and the
    /// saved-path preferences in the app settings.
    /// </summary>
    public static class CalPrintEX
    {
        /// <summary>
        /// Builds the report document once, then either prints it silently to the PDF queue when
        /// exportToPDF is set or shows the standard print dialog. Any exception is logged and shown
        /// to the user with its message put in place of "{0}" in the localized PRINT_ERROR text.
        /// </summary>
        public static void PrintReport(Report newReport, Window1VM mainAppContext, bool exportToPDF)
        {
            try
            {
                // save the cursor & set the waiting cursor
                System.Windows.Input.Cursor saveCursor = System.Windows.Application.Current.MainWindow.Cursor;
                // The wait cursor is set on the main window itself, so it stays in place for the
                // whole document build.
                System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
                
                // Get the printer document from report and print settings
                System.Windows.Controls.PrintDialog pdi = new System.Windows.Controls.PrintDialog();
                pdi.UserPageRangeEnabled = true;

                // set the landscape / portrait ticket
                int pageWidth = newReport.PageSizeProp.PageWidth;                   // Selected output WIDTH
                int pageHeight = newReport.PageSizeProp.PageHeight;                 // Selected output HEIGHT
                // Content size equals page size here, so the scale BuildReportDoc applies to the
                // content canvas is 1 on both axes.
                int ContentWidth = newReport.PageSizeProp.PageWidth;                // Canvas WIDTH
                int ContentHeight = newReport.PageSizeProp.PageHeight;              // Canvas HEIGHT

                // The ticket asks for the report's own page size in portrait; landscape is not set
                // through the ticket.
                pdi.PrintTicket.PageMediaSize = new PageMediaSize(pageWidth, pageHeight);
                pdi.PrintTicket.PageOrientation = PageOrientation.Portrait;

                // use page visibility logic to build the doc.. 
                mainAppContext.FixedDoc = BuildReportDoc(newReport.History.ToList(), mainAppContext, new Size(pageWidth, pageHeight), new Size(ContentWidth, ContentHeight), newReport.PageSizeProp.IsLandscape);
                
                // Explicitly restore cursor 
                System.Windows.Application.Current.MainWindow.Cursor = saveCursor;

                // Print directly to PDF, sometimes works better with PDFs
                if (exportToPDF)
                {
                    // The PDF path picks its queue by name on the local print server, so no dialog
                    // is shown and the user is not asked to choose a printer.
                    PrintServer LocalPrintServer = new PrintServer();
                    PrintQueue PDFQueue = new PrintQueue(LocalPrintServer, "Microsoft Print to PDF");
                    pdi.PrintQueue = PDFQueue;
                    // Capabilities are read for the ticket after the queue is assigned, so the
                    // imageable area used for the margins belongs to the PDF queue.
                    PrintCapabilities capabilities = pdi.PrintQueue.GetPrintCapabilities(pdi.PrintTicket);
                    UpdateDocForMargin(mainAppContext.FixedDoc, new Size(ContentWidth, ContentHeight), newReport.PageSizeProp.IsLandscape, capabilities); 
                    pdi.PrintDocument(mainAppContext.FixedDoc.DocumentPaginator, newReport.TitleProp.Title);
                }
                // Else print report to physical printer, standard system dialog
                else if (pdi.ShowDialog() == true)
                {
                    // Capabilities are read after the dialog closes because the user may have
                    // changed the printer or the ticket there.
                    PrintCapabilities capabilities = pdi.PrintQueue.GetPrintCapabilities(pdi.PrintTicket);
                    UpdateDocForMargin(mainAppContext.FixedDoc, new Size(ContentWidth, ContentHeight), newReport.PageSizeProp.IsLandscape, capabilities); 
                    pdi.PrintDocument(mainAppContext.FixedDoc.DocumentPaginator, newReport.TitleProp.Title);
                }
                // Runs whether the dialog was accepted or cancelled, so every content canvas drops
                // its child windows before the document is discarded.
                RemoveChildWindowsFromDocument(mainAppContext.FixedDoc);
                mainAppContext.FixedDoc = null;

                // Forces a collection and then waits for pending finalizers, so the visuals of the
                // discarded document are released before the method returns.
                GC.Collect();
                GC.WaitForFullGCComplete(); 
                GC.WaitForPendingFinalizers();
            }
            catch (Exception exc)
            {
                AppLogger.WriteExceptionMessage(exc);
                // Localized template with the exception message substituted for "{0}".
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("PRINT_ERROR").Replace("{0}",exc.Message), "", MessageBoxIcon.Error);
            }
        }
        
        // Print the Layout, basic images and text only with no logic..this
        public static void PrintDataHistory(DataHistory currentLayout, Window1VM mainAppContext, string title)
        {
            // Unlike PrintReport, this path prints one layout without page-visibility logic and
            // leaves FixedDoc set after printing.
            try
            {
                System.Windows.Controls.PrintDialog pdi = new System.Windows.Controls.PrintDialog();
                pdi.UserPageRangeEnabled = true;

                // Letter page size at 96 DPI
                int pageWidth = (int)Math.Floor(11 * 96m);
                // 11 × 96 = 1056 and 8.5 × 96 = 816, so pageWidth is the long side and pageHeight
                // the short side.
                int pageHeight = (int)Math.Floor(8.5m * 96);
                // The names are swapped on purpose: content is 816 wide and 1056 tall, giving a
                // portrait Letter page.
                int ContentWidth = pageHeight;
                int ContentHeight = pageWidth;
                // Media size is therefore 816 × 1056, portrait.
                pdi.PrintTicket.PageMediaSize = new PageMediaSize(pageHeight, pageWidth);
                pdi.PrintTicket.PageOrientation = PageOrientation.Portrait;
                // Read before the dialog and read again at the next step, because the user may
                // pick another printer or ticket in the dialog.
                PrintCapabilities capabilities = pdi.PrintQueue.GetPrintCapabilities(pdi.PrintTicket);
                
                // Launch print dialog 
                if (pdi.ShowDialog() == true)
                {
                    // Mouse.SetCursor sets the cursor directly rather than on the window; the
                    // finally block restores the arrow on both success and failure.
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                    try
                    {
                        // Here the page size is the workflow's original window size and the
                        // content size is Letter. For example, a 1280 × 720 window gives content
                        // scale factors of 1280/816 ≈ 1.57 and 720/1056 ≈ 0.68.
                        mainAppContext.FixedDoc = BuildReportDoc(new List<DataHistoryReportPageBase>() { currentLayout }, mainAppContext, new Size(mainAppContext.CurrentWorkflow.OriginalWindowWidth, mainAppContext.CurrentWorkflow.OriginalWindowHeight), new Size(ContentWidth, ContentHeight), true);
                        
                        capabilities = pdi.PrintQueue.GetPrintCapabilities(pdi.PrintTicket);
                        // The margin pass treats the Letter content size as the page size for its
                        // ratios against the imageable area.
                        UpdateDocForMargin(mainAppContext.FixedDoc, new Size(ContentWidth, ContentHeight), true, capabilities); 
                        pdi.PrintDocument(mainAppContext.FixedDoc.DocumentPaginator, title);
                    }
                    catch (Exception exc)
                    {
                        // The inner catch handles failures while building or printing after the
                        // dialog was accepted; the outer catch handles failures while setting up
                        // the dialog.
                        AppLogger.WriteExceptionMessage(exc);
                        UI_IUserInteraction.ShowUserMessage(Localizer.LOC("PRINT_ERROR").Replace("{0}", exc.Message), "", MessageBoxIcon.Error);
                    }
                    finally
                    {
                        System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogger.WriteExceptionMessage(exc);
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("PRINT_ERROR").Replace("{0}", exc.Message), "", MessageBoxIcon.Error);
            }
        }

        // **********************************************************************************

        private static string GetLastReportSavedPath(Window1VM mainAppContext)
        {
             // Load last known path, the location the user most recently saved a report. 
            string sDefaultPath = mainAppContext.CurrentAppSettings.UI_Preferences.LastPdfReportSavedPath;
            // A null path or a missing folder falls back to the user's custom reports folder, and
            // that fallback is written back to the preferences so later calls get it directly.
            if (sDefaultPath == null || !Directory.Exists(sDefaultPath))
            {
                // Default to normal users location 
                sDefaultPath = mainAppContext.ConfigManager.UsersFileInfo.CustReportsDirPath;
                mainAppContext.CurrentAppSettings.UI_Preferences.LastPdfReportSavedPath = sDefaultPath;
            }
            return sDefaultPath;
        }

        /// <summary>
        /// Stores the folder of the last saved PDF; a null or missing folder is replaced by the
        /// custom reports folder, so the preference always names an existing directory or that
        /// default.
        /// </summary>
        private static void SetLastReportSavedPath(Window1VM mainAppContext, string path)
        {
            if (path == null || !Directory.Exists(path))
            {
                // Default to normal users location 
                path = mainAppContext.ConfigManager.UsersFileInfo.CustReportsDirPath;
            }
            mainAppContext.CurrentAppSettings.UI_Preferences.LastPdfReportSavedPath = path;
        }
        /// <summary>
        /// Interactive PDF export: the document is built before the save dialog opens, so it is
        /// built even if the user cancels. The page contents are cleared afterwards in either case.
        /// </summary>
        public static void SaveReportAsPDF(Report newReport, Window1VM mainAppContext)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();

                // Load last known path, the location the user most recently saved a report
                saveDialog.InitialDirectory = GetLastReportSavedPath(mainAppContext);                

                // setup the filename
                saveDialog.AddExtension = true;
                saveDialog.DefaultExt = ".pdf";
                saveDialog.Filter = "PDF|*.pdf";
                // The default name is the workflow title, a dash and today's short date, with '/'
                // replaced by '_' because slashes are not allowed in file names.
                saveDialog.FileName = newReport.ParentWorkflow.TitleProp.Title + "-" + DateTime.Now.ToShortDateString().Replace("/", "_");

                // set the landscape / portrait ticket
                int pageWidth = newReport.PageSizeProp.PageWidth;                   // WIDTH
                int pageHeight = newReport.PageSizeProp.PageHeight;                 // HEIGHT
                int ContentWidth = newReport.PageSizeProp.PageWidth;                // CONTENT WIDTH
                int ContentHeight = newReport.PageSizeProp.PageHeight;              // CONTENT HEIGHT

                // The arrow cursor is restored in the finally block whether the build and save
                // succeed or fail.
                System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                try
                {
                    mainAppContext.FixedDoc = BuildReportDoc(newReport.History.ToList(), mainAppContext, new Size(pageWidth, pageHeight), new Size(ContentWidth, ContentHeight), newReport.PageSizeProp.IsLandscape);

                    if (saveDialog.ShowDialog() == true)
                    {
                        // The folder is remembered only after a save, so a cancelled dialog keeps
                        // the previous preference.
                        DoSaveReportAsPDF(mainAppContext.FixedDoc, saveDialog.FileName);
                        SetLastReportSavedPath(mainAppContext, System.IO.Path.GetDirectoryName(saveDialog.FileName)); 
                    }
                    // Each PageContent's FixedPage has its children cleared, which detaches the
                    // canvases built for this job before the document is dropped.
                    foreach (FixedPage fixedPage in mainAppContext.FixedDoc.Pages.Select(PageContent => PageContent.Child))
                    {
                        fixedPage.Children.Clear();
                    }
                    mainAppContext.FixedDoc = null;
                }
                catch (Exception exc)
                {
                    // The inner catch only logs; a user message for a PDF failure comes from
                    // DoSaveReportAsPDF, which handles its own errors.
                    AppLogger.WriteExceptionMessage(exc);
                }
                finally
                {
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                }
            }
            catch (Exception exc)
            {
                AppLogger.WriteExceptionMessage(exc);
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("PDF_ERROR").Replace("{0}", exc.Message), "", MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Keeps everything before the last backslash, so a name such as D:\Out\r.pdf stores
        /// D:\Out. A name with no backslash makes LastIndexOf return -1, and Substring then throws.
        /// </summary>
        private static void SaveCurrentPath(Window1VM MainAppContext, string FileName)
        {
            string lastReportPath = FileName.Substring(0, FileName.LastIndexOf('\\'));
            MainAppContext.CurrentAppSettings.UI_Preferences.LastReportPath = lastReportPath;
        }
        // Silently save report as PDF by providing a valid filename/loation instead, no prompt
        public static void SaveReportAsPDF(Report newReport, Window1VM mainAppContext, string sfilename, bool bprompt, string sdir)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
                // A blank or nonexistent sdir makes the dialog open in the last saved folder
                // instead.
                if (string.IsNullOrWhiteSpace(sdir) || !Directory.Exists(sdir))
                {
                    // Load last known path, the location the user most recently saved a report
                    saveDialog.InitialDirectory = GetLastReportSavedPath(mainAppContext);
                }
                else
                {
                    // Use the same directory for all 3 reports here
                    saveDialog.InitialDirectory = sdir;
                }

                // setup the filename
                saveDialog.AddExtension = true;
                saveDialog.DefaultExt = ".pdf";
                saveDialog.Filter = "PDF|*.pdf";
                // sfilename is used as given for the dialog; it is combined with a folder only on
                // the no-dialog path below.
                saveDialog.FileName = sfilename;

                // set the landscape / portrait ticket
                int pageWidth = newReport.PageSizeProp.PageWidth;                   // WIDTH
                int pageHeight = newReport.PageSizeProp.PageHeight;                 // HEIGHT
                int ContentWidth = newReport.PageSizeProp.PageWidth;                // CONTENT WIDTH
                int ContentHeight = newReport.PageSizeProp.PageHeight;              // CONTENT HEIGHT

                System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                try
                {
                    // The document is built before any dialog, so it also exists, and is cleaned
                    // up, when the user cancels.
                    mainAppContext.FixedDoc = BuildReportDoc(newReport.History.ToList(), mainAppContext, new Size(pageWidth, pageHeight), new Size(ContentWidth, ContentHeight), newReport.PageSizeProp.IsLandscape);

                    CalPrintPreviewWindow cpwPrintPreviewWindow = new CalPrintPreviewWindow();
                    cpwPrintPreviewWindow.DataContext = mainAppContext;

                    if (bprompt == false)
                    {
                        if (saveDialog.ShowDialog() == true)
                        {
                            DoSaveReportAsPDF(mainAppContext.FixedDoc, saveDialog.FileName);
                            // Both the LastReportPath preference and the last PDF folder are
                            // updated from the chosen file.
                            SaveCurrentPath(mainAppContext, saveDialog.FileName);
                            SetLastReportSavedPath(mainAppContext, System.IO.Path.GetDirectoryName(saveDialog.FileName)); 
                        }
                    }
                    else
                    {
                        // Save file to Cust directory, use existing path as the filename if possible
                        if (string.IsNullOrEmpty(sdir))
                        {
                            sfilename = System.IO.Path.Combine(mainAppContext.ConfigManager.UsersFileInfo.CustReportsDirPath, sfilename);
                        }
                        else
                        {
                            // Use the provided directory
                            sfilename = System.IO.Path.Combine(sdir, sfilename);
                        }
                        // No folder preference is updated on this path.
                        DoSaveReportAsPDF(mainAppContext.FixedDoc, sfilename);
                    }
                    // Clears every page's children the same way as the other overload, then drops
                    // the document.
                    foreach (FixedPage fixedPage in mainAppContext.FixedDoc.Pages.Select(PageContent => PageContent.Child))
                    {
                        fixedPage.Children.Clear();
                    }
                    mainAppContext.FixedDoc = null;
                }
                catch (Exception exc)
                {
                    AppLogger.WriteExceptionMessage(exc);
                }
                finally
                {
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                }
            }
            catch (Exception exc)
            {
                AppLogger.WriteExceptionMessage(exc);
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("PDF_ERROR").Replace("{0}", exc.Message), "", MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Walks the tree BuildReportDoc creates (FixedPage, margin canvas, report canvas, content
        /// canvas) and gives each PrintableWorkflowCanvas an empty child window list. Elements of
        /// any other type at each level are skipped.
        /// </summary>
        private static void RemoveChildWindowsFromDocument(FixedDocument doc)
        {
            foreach (PageContent pageContent in doc.Pages)
            {
                foreach (object pageChild in pageContent.Child.Children)
                {
                    Canvas pageChildCanvas = pageChild as Canvas;
                    if (pageChildCanvas != null)
                    {
                        foreach (object pageGrandchild in pageChildCanvas.Children)
                        {
                            Canvas contentCanvas = pageGrandchild as Canvas;
                            if (contentCanvas != null)
                            {
                                foreach (object reportChild in contentCanvas.Children)
                                {
                                    PrintableWorkflowCanvas printingCanvas = reportChild as PrintableWorkflowCanvas;
                                    if (printingCanvas != null)
                                    {
                                        printingCanvas.ChildWindowSource = new List<ChildWindow>();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one FixedPage per visible history item. Each page nests the content canvas in a
        /// report canvas in a margin canvas, and UpdateDocForMargin and
        /// RemoveChildWindowsFromDocument both expect that order. An empty list, or one with no
        /// visible items, returns a document with no pages.
        /// </summary>
        internal static FixedDocument BuildReportDoc(List<DataHistoryReportPageBase> pageList, CalAppContext mainAppContext, Size pageSize, Size ContentSize, bool isLandscape)
        {
            FixedDocument newDoc = new FixedDocument();
            // This page size is replaced later by UpdateDocForMargin when printing; the PDF paths
            // keep it.
            newDoc.DocumentPaginator.PageSize = pageSize;

            foreach (DataHistoryReportPageBase historyItem in pageList)
            {
                bool IsHistoryItemVisible = true;
                
                // While preserving history logic, we also need to apply current page visibility check before building and printing. 
                if (historyItem is ReportPage)
                {
                    // Only ReportPage items are checked against their visibility statement; every
                    // other history item type is always included.
                    IsHistoryItemVisible = (historyItem as ReportPage).VisibilityProp.Statement.IsTrue;
                }
                if (IsHistoryItemVisible)
                {
                    // the fixed page to hold the page info
                    FixedPage newPage = new FixedPage();

                    // the datahistory builds its own canvas, we need to rebuild it..
                    PrintableWorkflowCanvas newCanvas = new PrintableWorkflowCanvas();
                    // The three canvas names identify the layers of each page.
                    newCanvas.Name = "contentCanvas";

                    Canvas newReportCanvas = new Canvas();
                    newReportCanvas.Name = "reportCanvas";
                    Canvas newMarginCanvas = new Canvas();
                    newMarginCanvas.Name = "marginCanvas";
                    
                    // get the correct width for the history
                    newCanvas.Width = ContentSize.Width;
                    newCanvas.Height = ContentSize.Height;
                    // The report and margin canvases take the page size; only the content canvas
                    // takes the content size and is then scaled to fit.
                    newReportCanvas.Width = pageSize.Width;
                    newReportCanvas.Height = pageSize.Height;
                    newMarginCanvas.Width = pageSize.Width;
                    newMarginCanvas.Height = pageSize.Height;

                    // Margin canvas is Children[0] of the page and the report canvas is
                    // Children[0] of the margin canvas; UpdateDocForMargin casts those positions
                    // directly.
                    newMarginCanvas.Children.Add(newReportCanvas);
                    newReportCanvas.Children.Add(newCanvas);

                    // this group scales the canvas to the correct aspect ratio
                    TransformGroup group = new TransformGroup();

                    // Scales content size to page size on each axis independently. For example,
                    // content 816 × 1056 on a 1280 × 720 page scales by about 1.57 horizontally
                    // and 0.68 vertically, so the aspect ratio can change.
                    ScaleTransform xform = new ScaleTransform(pageSize.Width / ContentSize.Width, (pageSize.Height / ContentSize.Height));
                    group.Children.Add(xform);

                    // set the content group
                    newCanvas.LayoutTransform = group;

                    PageContent pageContent = new PageContent();

                    // need to clone childwindow list so we don't modify original page
                    List<ChildWindow> childWindows = new List<ChildWindow>();
                    // Only the list is new; the ChildWindow objects themselves are shared with the
                    // history item.
                    foreach (ChildWindow childWindow in historyItem.ChildWindows)
                    {
                        // Exclude Sequence WorkflowItemTypes (WorkflowItemTypes 22 and 23)
                        if (childWindow.ItemType != ChildWindowTypes.MeasSequence && childWindow.ItemType != ChildWindowTypes.RelMeasSequence)
                        { 
                            childWindows.Add(childWindow);
                        }
                    }

                    // The filtered copy becomes the canvas source, so the sequence windows never
                    // appear on the printed page.
                    newCanvas.ChildWindowSource = childWindows;

                    newPage.Children.Add(newMarginCanvas);

                    Size contentSize = new Size(newReportCanvas.Width, newReportCanvas.Height);
                    // The page is measured and arranged at the report canvas size so its layout
                    // exists before the page is added to the document.
                    newPage.Measure(contentSize);
                    newPage.Arrange(new Rect(new Point(), contentSize));
                    newPage.UpdateLayout();                    
                    
                    newPage.Width = newReportCanvas.Width;
                    newPage.Height = newReportCanvas.Height;

                    ((System.Windows.Markup.IAddChild)pageContent).AddChild(newPage);
 
                    // Pages are added in the order of pageList, skipping hidden items.
                    newDoc.Pages.Add(pageContent);

                    // Called only after the page is part of the document and laid out.
                    newCanvas.DoFullRefresh(); 
                }
            }
            return newDoc;
        }

        /// <summary>
        /// Replaces the page size with the printer's imageable extent and scales each page's report
        /// canvas by one factor, then moves it to the imageable origin. For example, an extent of
        /// 720 × 960 with pageSize 816 × 1056 gives ratios of 0.882 and 0.909; 0.882 is used, so
        /// the content becomes 720 × about 931.
        /// </summary>
        private static void UpdateDocForMargin(FixedDocument reportDoc, Size pageSize, bool isLandscape, PrintCapabilities capabilities)
        {
            reportDoc.DocumentPaginator.PageSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
            double xRatio = (capabilities.PageImageableArea.ExtentWidth / (pageSize.Width));
            double yRatio = (capabilities.PageImageableArea.ExtentHeight / (pageSize.Height));

            double xOffset = capabilities.PageImageableArea.OriginWidth;
            double yOffset = capabilities.PageImageableArea.OriginHeight;
            // The ratios and offsets are computed once and applied to every page.
            foreach (PageContent pageContent in reportDoc.Pages)
            {
                try
                {
                    // These casts depend on the layer order built in BuildReportDoc; a page whose
                    // first children are not canvases throws here.
                    Canvas marginCanvas = (Canvas)(pageContent.Child.Children[0]);
                    Canvas reportCanvas = (Canvas)(marginCanvas.Children[0]);

                    // One uniform factor for both axes keeps the aspect ratio; the smaller ratio is
                    // taken, so the content fits the imageable area on both axes.
                    double yscaleDiff = Math.Min(xRatio, yRatio);
                    TransformGroup group = new TransformGroup();
                    ScaleTransform xform = new ScaleTransform(yscaleDiff, yscaleDiff);
                    group.Children.Add(xform);

                    // set the content group
                    reportCanvas.LayoutTransform = group;
                    // Shifts the scaled content by the imageable origin so it starts inside the
                    // printable margins.
                    Canvas.SetTop(reportCanvas, yOffset);
                    Canvas.SetLeft(reportCanvas, xOffset);

                    // there is a measure transform in there, using hte scaling transform that deals
                    // with the scaling of the graphic we want to redo the measure and arrange so we get
                    // the actual position..
                    marginCanvas.UpdateLayout();
                    
                    // Each page is laid out again at the imageable extent so the new transform and
                    // offsets take effect in the printed output.
                    Size contentSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                    pageContent.Measure(contentSize);
                    pageContent.Arrange(new Rect(new Point(), contentSize));
                    pageContent.UpdateLayout();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Serializes the document to an XPS package held in memory and converts those bytes to a
        /// PDF at fileName. Any failure, including in the fallback writer, is logged and shown to
        /// the user, and no exception leaves the method.
        /// </summary>
        private static void DoSaveReportAsPDF(FixedDocument reportDoc, string fileName)
        {
            try
            {
                // Initialize paths and a memory stream 
                MemoryStream memStream = new MemoryStream();
                // The package is built on a MemoryStream, so no intermediate XPS file is written
                // to disk.
                Package pack = Package.Open(memStream, FileMode.Create);
                XpsDocument xpsDoc = new XpsDocument(pack);

                try
                {
                    // Use XpsDocumentWriter to Write() the FixedDocument paginator object to an XpsDocument object. 
                    AppLogger.LogMessage(LoggingCategory.Internals, "Save to PDF: Writing XpsDocument for file: " + fileName);

                    // First attempt: write the paginator through the standard XPS document writer.
                    XpsDocument.CreateXpsDocumentWriter(xpsDoc).Write(reportDoc.DocumentPaginator);

                    AppLogger.LogMessage(LoggingCategory.Internals, "Save to PDF: Writing XpsDocument succeeded for file: " + fileName);
                }
                catch (Exception e)
                {
                    // On failure the partly written package is discarded and a new stream, package
                    // and XpsDocument are opened, so the fallback starts from an empty package.
                    AppLogger.LogMessage(LoggingCategory.Error, "Save to PDF: Writing XpsDocument failed for file: " + fileName);
                    AppLogger.WriteExceptionMessage(e);

                    // Use XpsSerializationManager.SaveAsXaml() to save the XpsDocument object with full trust. 
                    xpsDoc.Close();
                    pack.Close();
                    memStream.Dispose();
                    memStream = new MemoryStream();
                    pack = Package.Open(memStream, FileMode.Create);
                    xpsDoc = new XpsDocument(pack);
    
                    AppLogger.LogMessage(LoggingCategory.Internals, "Save to PDF: Writing to XpsSerializationManager for file: " + fileName);

                    // There can sometimes be an InvalidOperationException intermittently when using SaveAsXaml
                    XpsSerializationManager serializationManager = new XpsSerializationManager(new XpsPackagingPolicy(xpsDoc), false);
                    // The fallback turns off font subsetting before writing.
                    serializationManager.SetFontSubsettingPolicy(FontSubsetterCommitPolicies.None);
                    serializationManager.SaveAsXaml(reportDoc.DocumentPaginator);

                    AppLogger.LogMessage(LoggingCategory.Internals, "Save to PDF: Writing to XpsSerializationManager succeeded for file: " + fileName);
                }
                // Close and release xpsDoc so it doesn't use an invalid page
                xpsDoc.Close();
                // The XPS document and package are closed before ToArray so all package data is
                // flushed into the stream first.
                pack.Close();
                byte[] xpsData = memStream.ToArray();
                memStream.Dispose();                

                // Print the XPS in memory to PDF
                string outputFileName = fileName;
                // The converter gets the XPS bytes, the target path and a fixed document title.
                PdfFilePrinter.PrintXpsToPdf(xpsData, outputFileName, "Document Title");
            }
            catch (Exception e)
            {
                AppLogger.LogMessage(LoggingCategory.Error, "Save to PDF failed for file: " + fileName);
                AppLogger.WriteExceptionMessage(e);
                string title = Localizer.LOC("ERROR");
                // The message is the localized save-error text, a colon, a newline and then the
                // exception message.
                UI_IUserInteraction.ShowUserMessage(String.Format("{1}:{0}{2}",Environment.NewLine,Localizer.LOC("ERROR_SAVE_PDF"),e.Message), title, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Taken from http://stackoverflow.com/questions/14144888/wpf-create-threaded-reusable-waitwithpumping-function
        /// </summary>
        /// <param name="sleepMS">Delay in milliseconds before the command runs.</param>
        /// <param name="commmand">Action to run on the UI dispatcher.</param>
        private static void WaitThenExecute(int sleepMS, System.Action commmand)
        {
            // The delay runs on a thread-pool thread so the UI thread is not blocked; the command
            // is then run synchronously on the application's dispatcher.
            ThreadPool.QueueUserWorkItem(a =>
                                             {
                                                 Thread.Sleep(sleepMS);
                                                 System.Windows.Application.Current.Dispatcher.Invoke(commmand, null);
                                             });
        }
    }
}
