/*
 * Compares the running version with an online version manifest and downloads an update package in
 * the background. The manifest address and product key come from brand settings. IsVersionOutdated
 * deserializes the manifest, finds the entry for the product key and compares versions, and
 * reports each problem to the user in a message box. DownloadPackageInBackground fetches a file on
 * a worker task, then moves it into the temp folder and updates the given settings on the
 * synchronization context that was current at call time, so it must be called where such a context
 * exists.
 */
using CalAppPlatform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CalMAN_Workflow;
using System.Net;
using System.Xml.Serialization;
using System.IO;

namespace CalUI
{
    public static class VersionCheck
    {
        /// <summary>
        /// Check for new version online
        /// </summary>
        public static bool IsVersionOutdated(Version currentVersion, out bool parseSuccessful, out Version latestVersion, out string infoURL)
        {
            // When offline, the method returns not outdated with parseSuccessful true and
            // latestVersion equal to the current version, which looks the same as a check that
            // found nothing newer.
            if (!Util.CanConnectOnline())
            {
                parseSuccessful = true;
                latestVersion = currentVersion;
                infoURL = string.Empty;
                return false;
            }

            // From here on, the defaults describe a failed check: parseSuccessful stays false
            // unless a later branch sets it.
            parseSuccessful = false;
            latestVersion = new Version();
            infoURL = string.Empty;
            bool isOutdated = false;

            string address = Util.GetBrandKey("VersionURL");
            string productKey = Util.GetBrandKey("ProductKey");


            VersionRoot root = null;
            // If either brand key is blank, the method shows an error and returns false with
            // parseSuccessful still false.
            if (string.IsNullOrWhiteSpace(address) || string.IsNullOrWhiteSpace(productKey))
            {
                string errorPrefix = Localizer.LOC("ERROR");
                string errorKey = "VERSION_URL_OR_PRODUCT_KEY_MISSING";
                string errorMsg;
                errorMsg = Localizer.GetErrorDescription(errorKey);

                UI_IUserInteraction.ShowUserMessage(string.Format("{1}: {2}:{0}{3}{0}{4}{0}{5}", Environment.NewLine, errorPrefix, errorKey, errorMsg, 
                    "Please contact Calman Support at:", "https://support.example/technical-support"), string.Empty, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(VersionRoot));
                // Downloads the manifest and deserializes it as a VersionRoot. Any network or XML
                // error goes to the catch below.
                StreamReader reader = new StreamReader(WebRequest.Create(address).GetResponse().GetResponseStream());
                root = (VersionRoot)serializer.Deserialize(reader);
                reader.Close();

            }
            catch (Exception ex)
            {
                string errorPrefix = Localizer.LOC("ERROR");
                // Answering No makes the failure look like a skipped check (parseSuccessful true,
                // latestVersion current). Answering Yes leaves parseSuccessful false. Either way
                // the result is false.
                if (System.Windows.Forms.DialogResult.No == UI_IUserInteraction.GetUserResponse(string.Format("{1}{0}{2}: {3}{0}{4}{0}{5}{0}{6}",
                    Environment.NewLine, Localizer.LOC("UI_ERROR_CANNOT_LOAD"), errorPrefix, ex.Message,
                    "Version file cannot be verified.", "Please contact Calman Support at:", "https://support.example/technical-support"),
                    string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation))
                {
                    parseSuccessful = true;
                    latestVersion = currentVersion;//pretend like we didn't run at all
                }
                return false;
            }

            try
            {
                //make sure that we're getting values for what product we are expecting

                var product = root.Items.FirstOrDefault(item => item.Key.ToLower() == productKey.ToLower());
                // The product entry is matched case-insensitively through ToLower. A missing
                // entry, or one with an empty info URL or version, becomes an exception so that
                // the single catch below reports it.
                if (product == null || string.IsNullOrWhiteSpace(product.VersionInformation) || string.IsNullOrWhiteSpace(product.Version))
                {
                    string errorKey = "NO_PRODUCT_UPGRADE_AVAILABLE";
                    string errorMsg = Localizer.GetErrorDescription(errorKey);
                    throw new Exception(string.Format("{1}:{0}{2}{3}", Environment.NewLine, errorKey, errorMsg, productKey));
                }

                infoURL = product.VersionInformation;
                latestVersion = new Version(product.Version); //version needs to be VII.II.II.III (that's a requirement from .NET)

                if (currentVersion < latestVersion)
                {
                    isOutdated = true;
                }

                parseSuccessful = true;
            }
            catch (Exception ex)
            {
                string errorPrefix = Localizer.LOC("ERROR");
                UI_IUserInteraction.ShowUserMessage(string.Format("{1}{0}{2}: {3}{0}{4}{0}{5}",
                    Environment.NewLine, "Cannot validate product upgrade information.", errorPrefix, ex.Message,
                    "Please contact Calman Support at:", "https://support.example/technical-support"), string.Empty, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Stays false on every error path. It is true only when the parsed latest version is
            // strictly greater.
            return isOutdated;
        }// fn IsVersionOutdated

        /// <summary>
        /// Download update package to temp file
        /// </summary>
        internal static void DownloadPackageInBackground(string infoURL, AppSettings appSettings)
        {
            // The scheduler is captured on the calling thread, so the completion step later runs
            // on that thread's context.
            var UITaskFactory = new System.Threading.Tasks.TaskFactory(System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

            Task.Factory.StartNew(()=>
            {
                // GetTempFileName creates an empty, uniquely named file, and the downloaded bytes
                // overwrite it.
                string LocalPath = System.IO.Path.GetTempFileName();
                bool success = false;
                // A download or write failure leaves success false, and the UI step then does
                // nothing.
                try
                {
                    WebClient client = new WebClient();                    
                    byte[] files = client.DownloadData(infoURL);
                    
                    FileStream streamReturn = File.Create(LocalPath);
                    streamReturn.Write(files, 0, files.Length);
                    streamReturn.Close();
                    success = true;
                }
                catch (Exception)
                {
                }



                // Queued on the captured context only after the worker finishes, so settings
                // change on that context and not on the worker.
                UITaskFactory.StartNew(new Action(() =>
                    {
                        if (success)
                        {
                            // The target name is the last segment of the URL, taken by
                            // Path.GetFileName. For example, a URL ending in /pkg/Setup.exe moves
                            // the file to Setup.exe in the temp folder. Any existing file with
                            // that name is deleted first because File.Move does not overwrite.
                            string tempDirPathAndFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(infoURL));
                            if (System.IO.File.Exists(tempDirPathAndFile))
                            {
                                System.IO.File.Delete(tempDirPathAndFile);
                            }
                            System.IO.File.Move(LocalPath, tempDirPathAndFile);
                            // The path is stored before the change notification is raised, so
                            // listeners read the new package name.
                            appSettings.UpdatePackageName = tempDirPathAndFile;
                            appSettings.UpdatePackageReady_PropertyChanged();
                        }
                    }));
            });
        }
    }// endclass VersionChecker
}
