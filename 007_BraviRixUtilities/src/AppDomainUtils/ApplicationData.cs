/*
 * Builds file and folder paths under the user's roaming and local application data folders,
 * creates any folders that are missing, and chooses what happens when the target file already
 * exists. The product and sub-product folder names are read through ConfigAppDomain from slots on
 * the current AppDomain, with resource strings as the defaults, so values stored earlier by
 * InitAppDomain decide where files go. The XML save and load helpers resolve a path through these
 * builders and then pass it to Serializer. The last methods read Revit library path entries from
 * the UIControlledApplication, add or remove entries under prefixed display names, and write the
 * dictionary back.
 */
using System;
using System.Collections.Generic;
using System.IO;

using BraviRix.Utilities.SerializationUtils;

using Ac.Gui.Controls;
using Ac.Products;

using Autodesk.Revit.UI;

namespace BraviRix.Utilities.AppDomainUtils
{
    public class ApplicationData
    {
        /// <summary>
        /// Tells the path builders what to do when the target file already exists. None returns the
        /// existing path unchanged. Delete removes the file before returning its path. AddIndex
        /// leaves the file alone and returns the first free numbered name. DeleteOrAddIndex tries
        /// to delete the file and falls back to a numbered name only when the deletion throws.
        /// </summary>
        public enum FileExistsAction
        {
            None = 0,
            Delete = 1,
            DeleteOrAddIndex = 2,
            AddIndex = 3
        }


        /// <summary>
        /// The boolean maps only to Delete or None; the AddIndex modes are reachable only through
        /// the enum overload.
        /// </summary>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            return GetFileName(FileName, DeleteIfExist ? ApplicationData.FileExistsAction.Delete : ApplicationData.FileExistsAction.None);
        }

        /// <summary>
        /// Same boolean-to-action mapping as GetFileName, but the path has no sub-product level.
        /// </summary>
        public static string GetFileNameInToolsFolder(string FileName, bool DeleteIfExist)
        {
            return GetFileNameInToolsFolder(FileName, DeleteIfExist ? ApplicationData.FileExistsAction.Delete : ApplicationData.FileExistsAction.None);
        }


        /// <summary>
        /// Path to AppData . T4R.
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationDataAndToolFolder()
        {
            // The result is roaming AppData\<product>\<sub-product>. Each name is read from its
            // AppDomain slot, with the resource string as the default. This method does not create
            // the folder.
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ProductName_ReSource = Properties.Resources.ApplicationData_ProductC18;
            string SubProductName_ReSoure = Properties.Resources.ApplicationData_SubProductC18;
            string ProductName = ConfigAppDomain.GetValue(@"ApplicationData_ProductC18", ProductName_ReSource);
            string SubProductName = ConfigAppDomain.GetValue(@"ApplicationData_SubProductC18", SubProductName_ReSoure);
            // This lookup must come after the one above because it uses the resolved sub-product
            // name as its default. The _HACK slot therefore replaces that name only when the slot
            // is set.
            SubProductName = ConfigAppDomain.GetValue(@"ApplicationData_SubProductC18_HACK", SubProductName);

            string secondPath = System.IO.Path.Combine(ProductName, SubProductName);

            return System.IO.Path.Combine(ApplicationDataPath, secondPath);
        }

        /// <summary>
        /// Folder inside the product and sub-product folder in AppData
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="createIfNotExist"></param>
        /// <returns></returns>
        public static string GetFolderInApplicationDataAndToolFolder(string folderName, bool createIfNotExist = true)
        {
            // folderName is appended to the product\sub-product path. Path.Combine drops the
            // earlier parts when a later part is rooted, so an absolute folderName is returned as
            // it is.
            string folder = GetApplicationDataAndToolFolder();
            folder = System.IO.Path.Combine(folder, folderName);

            // Creation is on by default here, unlike the toolName overload below.
            if (createIfNotExist)
            {
                if (!InputOutputUtilities.DirectoryExists(folder))
                {
                    InputOutputUtilities.CreateDirectory(folder);
                }
            }

            return folder;
        }

        /// <summary>
        /// Get folder to save data (e.g. search green buildings: AppData\Roaming\ToolsForRevit\searchgreenbuildings2)
        /// </summary>
        /// <param name="toolName"></param>
        /// <param name="createIfNotExist"></param>
        /// <returns></returns>
        public static string GetApplicationDataAndToolFolder(string toolName, bool createIfNotExist = false)
        {
            // This overload puts toolName where the sub-product name would go, giving
            // AppData\<product>\<toolName>. The folder is created only when createIfNotExist is
            // true, and that flag defaults to false.
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ProductName_ReSource = Properties.Resources.ApplicationData_ProductC18;
            string ProductName = ConfigAppDomain.GetValue(@"ApplicationData_ProductC18", ProductName_ReSource);

            string secondPath = System.IO.Path.Combine(ProductName, toolName);

            string path = System.IO.Path.Combine(ApplicationDataPath, secondPath);


            if (createIfNotExist)
            {
                if (!InputOutputUtilities.DirectoryExists(path))
                {
                    InputOutputUtilities.CreateDirectory(path);
                }
            }

            return path;
        }


        public static string GetApplicationDataAndToolFolder(string t4rName, string toolWithVersionName)
        {
            // Both folder names come from the caller and no configured value is read. The folder
            // is never created here.
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), t4rName, toolWithVersionName);
        }

        //0. Path for common data
        public static string GetApplicationData()
        {
            // Returns only the product-level folder, AppData\<product>, without creating it.
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ProductName_ReSource = Properties.Resources.ApplicationData_ProductC18;
            string ProductName = ConfigAppDomain.GetValue(@"ApplicationData_ProductC18", ProductName_ReSource);

            return System.IO.Path.Combine(ApplicationDataPath, ProductName);
        }

        /// <summary>
        /// Resolves FileName under AppData\&lt;product&gt;\&lt;sub-product&gt;, creates the folders
        /// on the way, and then applies fileExistsAction. Existing files and folders are never
        /// modified when the action is None.
        /// </summary>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            FileName = StringUtils.PrepareFileName(FileName);
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ProductName_ReSource = Properties.Resources.ApplicationData_ProductC18;
            string SubProductName_ReSoure = Properties.Resources.ApplicationData_SubProductC18;
            string ProductName = ConfigAppDomain.GetValue(@"ApplicationData_ProductC18", ProductName_ReSource);
            string SubProductName = ConfigAppDomain.GetValue(@"ApplicationData_SubProductC18", SubProductName_ReSoure);
            SubProductName = ConfigAppDomain.GetValue(@"ApplicationData_SubProductC18_HACK", SubProductName);

            string secondPath = System.IO.Path.Combine(ProductName, SubProductName);
            // FileName may carry subfolders. Combining it and then splitting the result with
            // GetFileName and GetDirectoryName moves those subfolders into secondPath. For
            // example, "Reports\a.xml" gives fileName "a.xml" and secondPath
            // "<product>\<sub-product>\Reports".
            string FileNameFullPath = System.IO.Path.Combine(secondPath, FileName);

            string fileName = System.IO.Path.GetFileName(FileNameFullPath);
            secondPath = System.IO.Path.GetDirectoryName(FileNameFullPath);
            string folder = System.IO.Path.Combine(ApplicationDataPath, secondPath);

            //  Create folders
            if (!Directory.Exists(folder))
            {
                // Starting from the AppData root, each backslash-separated segment of the relative
                // path is added in turn and created when it is missing. This covers product,
                // sub-product and any subfolders that came from FileName.
                string[] thomePath = secondPath.Split('\\');
                string PathTry = ApplicationDataPath;// -это папка в которой мы пишем
                for (int i = 0; i <= thomePath.Length - 1; i++)
                {
                    PathTry = System.IO.Path.Combine(PathTry, thomePath[i]);
                    if (!Directory.Exists(PathTry))
                    {
                        Directory.CreateDirectory(PathTry);
                    }
                }

            }

            // The folder and file name are joined with a literal backslash, so the returned path
            // always uses Windows separators.
            string fullPath = folder + @"\" + fileName;
            if (System.IO.File.Exists(fullPath))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(fullPath);
                        break;

                    // If the delete succeeds, the original path is returned for a fresh write. If
                    // it throws, for example because the file is in use, the exception is
                    // discarded and a numbered free name is searched for instead.
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                System.IO.File.Delete(fullPath);
                            }
                            catch (Exception ex)
                            {
                                int i = 1;
                                while (true)
                                {
                                    // The number goes between the base name and the extension, so
                                    // "data.xml" tries "data1.xml", then "data2.xml", and so on.
                                    // GetFileNameWithoutExtension drops any folder part of
                                    // FileName, and folder already contains that subfolder, so the
                                    // numbered file sits beside the original.
                                    string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                    fullPath = System.IO.Path.Combine(folder, fileNameNotFree);

                                    // i is advanced before the existence check, so each round
                                    // tests the next number. The loop ends only when a name that
                                    // does not exist is found.
                                    i = i + 1;

                                    if (!System.IO.File.Exists(fullPath))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    // The existing file is kept, and the same numbering search as above picks the
                    // first unused name.
                    case FileExistsAction.AddIndex:
                        {
                            int i = 1;
                            while (true)
                            {
                                string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                fullPath = System.IO.Path.Combine(folder, fileNameNotFree);

                                i = i + 1;

                                if (!System.IO.File.Exists(fullPath))
                                {
                                    break;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            // With None, or with AddIndex when no file exists, the returned path is the plain one;
            // it may point to an existing file only in the None case.
            return fullPath;
        }

        /// <summary>
        /// Возвращает полный путь до указанной папки в папке локала пользователя: LocalApplicationData
        /// </summary>
        /// <param name="Folder"></param>
        /// <param name="FileName"></param>
        /// <param name="fileExistsAction"></param>
        /// <returns></returns>
        public static string GetFileNameInUserLocal(string Folder, string FileName, FileExistsAction fileExistsAction)
        {
            // The base here is LocalApplicationData and the caller's Folder; the configured
            // product names are not used. Only Delete is acted on. With AddIndex or
            // DeleteOrAddIndex the existing path is returned, just as with None.
            string ApplicationDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

            //  Create folders
            string folder = System.IO.Path.Combine(ApplicationDataPath, Folder);
            if (!Directory.Exists(folder))
            {
                string[] thomePath = Folder.Split('\\');
                string PathTry = ApplicationDataPath;// -это папка в которой мы пишем
                for (int i = 0; i <= thomePath.Length - 1; i++)
                {
                    // Each segment of Folder is appended with a literal backslash and created when
                    // it is missing.
                    PathTry = PathTry + @"\" + thomePath[i];
                    if (!Directory.Exists(PathTry))
                    {
                        Directory.CreateDirectory(PathTry);
                    }
                }
            }

            string fullPath = System.IO.Path.Combine(folder, FileName);
            if (System.IO.File.Exists(fullPath))
            {
                if (fileExistsAction == FileExistsAction.Delete)
                    InputOutputUtilities.DeleteFile(fullPath);
            }

            return fullPath;
        }


        /// <summary>
        /// Путь с ПАПКОЙ которая живет в папке пользователя
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="Folder"></param>
        /// <param name="fileExistsAction"></param>
        /// <returns></returns>
        public static string GetFileNameInFolder(string FileName, string Folder, FileExistsAction fileExistsAction)
        {
            //  Create folders
            string folder = Folder;
            // Folder is used as given, so a relative value resolves against the current directory.
            // Folders are created only when Folder itself is missing. In that case the directory
            // of Folder\FileName is created, which also covers a subfolder inside FileName.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(folder + @"\" + FileName));
            }

            string fullPath = folder + @"\" + FileName;
            if (System.IO.File.Exists(fullPath))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(fullPath);
                        break;

                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                System.IO.File.Delete(fullPath);
                            }
                            catch (Exception ex)
                            {
                                int i = 1;
                                while (true)
                                {
                                    string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                    // Numbered names are placed in Folder itself, not in a
                                    // subfolder of FileName.
                                    fullPath = System.IO.Path.Combine(Folder, fileNameNotFree);

                                    i = i + 1;

                                    if (!System.IO.File.Exists(fullPath))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case FileExistsAction.AddIndex:
                        {
                            int i = 1;
                            while (true)
                            {
                                string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                fullPath = System.IO.Path.Combine(Folder, fileNameNotFree);

                                i = i + 1;

                                if (!System.IO.File.Exists(fullPath))
                                {
                                    break;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            return fullPath;
        }

        /// <summary>
        /// Outputs the product identifier specified in the last assembler settings
        /// </summary>
        /// <returns></returns>
        public static string GetToolNameFolderName()
        {
            // Uses the same lookup as the path builders: the AppDomain slot first, then the
            // resource string.
            string ProductName_ReSource = Properties.Resources.ApplicationData_ProductC18;
            return ConfigAppDomain.GetValue(@"ApplicationData_ProductC18", ProductName_ReSource);
        }

        /// <summary>
        /// Returns Folder\FolderName. When that folder is missing, each backslash-separated segment
        /// of FolderName is created in turn under Folder.
        /// </summary>
        public static string GetFolderNameInFolder(string FolderName, string Folder, FileExistsAction fileExistsAction)
        {
            //  Create folders
            string folder = System.IO.Path.Combine(Folder, FolderName);
            if (!Directory.Exists(folder))
            {
                string[] thomePath = FolderName.Split('\\');
                string PathTry = Folder;// -это папка в которой мы пишем
                for (int i = 0; i <= thomePath.Length - 1; i++)
                {
                    PathTry = PathTry + @"\" + thomePath[i];
                    if (!Directory.Exists(PathTry))
                    {
                        Directory.CreateDirectory(PathTry);
                    }
                }
            }

            return folder;
        }

        /// <summary>
        /// Папка: AppData\Roaming\ToolsForRevit
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="fileExistsAction"></param>
        /// <returns></returns>
        public static string GetFileNameInToolsFolder(string FileName, FileExistsAction fileExistsAction)
        {
            // Builds AppData\<product>\FileName with no sub-product level. ProductName is split on
            // backslashes, so a configured product name that holds several levels has each level
            // created.
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ProductName_ReSource = Properties.Resources.ApplicationData_ProductC18;
            string ProductName = ConfigAppDomain.GetValue(@"ApplicationData_ProductC18", ProductName_ReSource);

            //  Create folders
            string folder = System.IO.Path.Combine(ApplicationDataPath, ProductName);
            if (!Directory.Exists(folder))
            {
                string[] thomePath = ProductName.Split('\\');
                string PathTry = ApplicationDataPath;// -это папка в которой мы пишем
                for (int i = 0; i <= thomePath.Length - 1; i++)
                {
                    PathTry = PathTry + @"\" + thomePath[i];
                    if (!Directory.Exists(PathTry))
                    {
                        Directory.CreateDirectory(PathTry);
                    }
                }
            }

            // FileName is appended as given, without the StringUtils.PrepareFileName step that
            // GetFileName applies. A subfolder inside FileName is not created here.
            string fullPath = folder + @"\" + FileName;
            if (System.IO.File.Exists(fullPath))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(fullPath);
                        break;

                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                System.IO.File.Delete(fullPath);
                            }
                            catch (Exception ex)
                            {
                                int i = 1;

                                while (true)
                                {
                                    string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                    fullPath = System.IO.Path.Combine(folder, fileNameNotFree);

                                    i = i + 1;

                                    if (!System.IO.File.Exists(fullPath))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case FileExistsAction.AddIndex:
                        {
                            int i = 1;
                            while (true)
                            {
                                string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                fullPath = System.IO.Path.Combine(folder, fileNameNotFree);

                                i = i + 1;

                                if (!System.IO.File.Exists(fullPath))
                                {
                                    break;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            return fullPath;
        }

        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            // GetFileName with true deletes any existing file before Serializer writes the new
            // one. It also creates the product and sub-product folders.
            string fullPath = ApplicationData.GetFileName(sFileName, true);
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        public static void SerializeXml(object oSerializationObject, string sFileName, string productFolder, string subProductFolder)
        {
            // The caller supplies the product and sub-product folders instead of the configured
            // names. The folders are created segment by segment under AppData, and GetFullPath
            // with Delete removes any previous file before the write.
            string secondPath = System.IO.Path.Combine(productFolder, subProductFolder);
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            //  Create folders
            string folder = System.IO.Path.Combine(ApplicationDataPath, secondPath);
            if (!Directory.Exists(folder))
            {
                string[] thomePath = secondPath.Split('\\');
                string PathTry = ApplicationDataPath;// -это папка в которой мы пишем
                for (int i = 0; i <= thomePath.Length - 1; i++)
                {
                    PathTry = PathTry + @"\" + thomePath[i];
                    if (!Directory.Exists(PathTry))
                    {
                        Directory.CreateDirectory(PathTry);
                    }
                }
            }

            string fullPath = GetFullPath(folder, sFileName, FileExistsAction.Delete);
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        public static void DeleteFile(string sFileName)
        {
            // GetFileName with true creates the folders if they are missing and deletes the file
            // when it exists. The resolved path is then also passed to
            // InputOutputUtilities.DeleteFile.
            InputOutputUtilities.DeleteFile(GetFileName(sFileName, true));
        }

        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {
            // Resolving with false creates the folders but leaves the file in place. A missing
            // file gives null instead of an exception.
            string fullPath = ApplicationData.GetFileName(sFileName, false);
            if (System.IO.File.Exists(fullPath))
            {
                return Serializer.DeserializeXml(oSerializationClass, fullPath, false, false);
            }
            else
            {
                return null;
            }
        }

        public static object DeserializeXml(Type oSerializationClass, string sFileName, string productFolder, string subProductFolder)
        {
            // Unlike the matching SerializeXml overload, this one creates no folders. GetFullPath
            // with None only joins the folder and the name.
            string secondPath = System.IO.Path.Combine(productFolder, subProductFolder);
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string folder = System.IO.Path.Combine(ApplicationDataPath, secondPath);

            string fullPath = GetFullPath(folder, sFileName, FileExistsAction.None);
            if (System.IO.File.Exists(fullPath))
            {
                return Serializer.DeserializeXml(oSerializationClass, fullPath, false, false);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns AppData\&lt;productFolder&gt;\&lt;subProductFolder&gt;\&lt;sFileName&gt; whether
        /// or not the file exists, and creates nothing.
        /// </summary>
        public static string GetFilePath(string sFileName, string productFolder, string subProductFolder)
        {
            string secondPath = System.IO.Path.Combine(productFolder, subProductFolder);
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string folder = System.IO.Path.Combine(ApplicationDataPath, secondPath);

            string fullPath = GetFullPath(folder, sFileName, FileExistsAction.None);

            return fullPath;
        }
        /// <summary>
        /// Shared by the overloads that take an explicit folder. It joins the folder and name with
        /// a backslash and applies fileExistsAction, using the same numbering search as
        /// GetFileName. No folders are created here.
        /// </summary>
        public static string GetFullPath(string folder, string FileName, FileExistsAction fileExistsAction)
        {
            string fullPath = folder + @"\" + FileName;
            if (System.IO.File.Exists(fullPath))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:

                        InputOutputUtilities.DeleteFile(fullPath);
                        break;

                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                System.IO.File.Delete(fullPath);
                            }
                            catch (Exception ex)
                            {
                                int i = 1;
                                while (true)
                                {
                                    string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                    fullPath = System.IO.Path.Combine(folder, fileNameNotFree);

                                    i = i + 1;

                                    if (!System.IO.File.Exists(fullPath))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case FileExistsAction.AddIndex:
                        {
                            int i = 1;
                            while (true)
                            {
                                string fileNameNotFree = System.IO.Path.GetFileNameWithoutExtension(FileName) + i.ToString() + System.IO.Path.GetExtension(FileName);
                                fullPath = System.IO.Path.Combine(folder, fileNameNotFree);

                                i = i + 1;

                                if (!System.IO.File.Exists(fullPath))
                                {
                                    break;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }


            }

            return fullPath;
        }

        public static bool CheckWritePermissionsInApplicationDataFolder()
        {
            // Uses the resource product and sub-product names directly and skips the AppDomain
            // overrides, so it checks the default folder.
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string secondPath = System.IO.Path.Combine(Properties.Resources.ApplicationData_ProductC18,
                                                            Properties.Resources.ApplicationData_SubProductC18);

            string FileNameFullPath = System.IO.Path.Combine(ApplicationDataPath,
                secondPath)
                + @"\test_Permissions.txt";

            // If the product\sub-product folder exists, a probe file is created and deleted there.
            // Otherwise the probe goes to the AppData root. The result is true only when both the
            // write and the delete succeed, and any exception gives false.
            if (System.IO.Directory.Exists(System.IO.Path.Combine(ApplicationDataPath, secondPath)))
            {
                try
                {
                    using (FileStream fs = new FileStream(FileNameFullPath, FileMode.Create))
                    {
                        using (TextWriter tw = new StreamWriter(fs))
                        {
                            tw.WriteLine("some text");
                        }
                    }

                    // The probe is deleted inside the try block, so a failed delete also counts as
                    // no permission.
                    System.IO.File.Delete(FileNameFullPath);
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                FileNameFullPath = ApplicationDataPath + @"\test_Permissions.txt";
                //Try to write tmp file into ApplicationDataPath
                try
                {
                    using (FileStream fs = new FileStream(FileNameFullPath, FileMode.Create))
                    {
                        using (TextWriter tw = new StreamWriter(fs))
                        {
                            tw.WriteLine("sometext");
                        }
                    }

                    System.IO.File.Delete(FileNameFullPath);
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }


            return true;
        }


        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {
            // The probe name is joined with a literal backslash onto the caller's folder.
            string FileNameFullPath = folder + @"\test_Permissions.txt";


            // A folder that does not exist is not probed, and the method returns true for it.
            if (System.IO.Directory.Exists(folder))
            {
                try
                {
                    using (FileStream fs = new FileStream(FileNameFullPath, FileMode.Create))
                    {
                        using (TextWriter tw = new StreamWriter(fs))
                        {
                            tw.WriteLine("some text");
                        }
                    }

                    System.IO.File.Delete(FileNameFullPath);
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get object deserialized from xml file.  
        /// Returns null if the file is missing or, with catchExceptions, cannot be deserialized.
        /// </summary>
        /// <param name="oSerializationClass"></param>
        /// <param name="sFileName"></param>
        /// <param name="catchExceptions"></param>
        /// <returns></returns>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool catchExceptions)
        {
            // A missing file returns null. With catchExceptions, an exception from
            // deserialization returns null too, so a corrupt file looks the same to the caller;
            // without it the exception reaches the caller.
            try
            {
                // GetFileName runs inside the try block, so a failure while creating folders also
                // gives null when catchExceptions is set.
                string fullPath = ApplicationData.GetFileName(sFileName, false);
                if (System.IO.File.Exists(fullPath))
                {
                    return Serializer.DeserializeXml(oSerializationClass, fullPath, false, false);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex) when (catchExceptions)
            {
                return null;
            }
        }


        /// <summary>
        /// Get object deserialized from xml file at the given full path.  
        /// </summary>
        /// <param name="oSerializationClass"></param>
        /// <param name="fullPath"></param>
        /// <param name="useCanDeserializeToCheck"></param>
        /// <returns></returns>
        public static object DeserializeXmlFromPath(Type oSerializationClass, string fullPath, bool useCanDeserializeToCheck = false)
        {
            // The path is used as given; nothing is resolved or created. useCanDeserializeToCheck
            // is passed through to Serializer, and a missing file gives null.
            if (System.IO.File.Exists(fullPath))
            {
                return Serializer.DeserializeXml(oSerializationClass, fullPath, false, useCanDeserializeToCheck);
            }

            return null;
        }

        public static string GetFilePath(string sFileName)
        {
            // Resolves the name like GetFileName with None. The folders are created, but an
            // existing file is left untouched.
            return ApplicationData.GetFileName(sFileName, false);
        }

        /// <summary>
        /// Rename file in /Application Data
        /// </summary>
        /// <param name="pathOld"></param>
        /// <param name="pathNew"></param>
        public static void RenameFile(string pathOld, string pathNew)
        {
            try
            {
                // Both names are resolved through GetFileName, so each is relative to the
                // configured product\sub-product folder, goes through PrepareFileName, and has its
                // folders created.
                string oldPath = ApplicationData.GetFileName(pathOld, false);
                // The copy replaces the target only when the old file can be read, and
                // copy-then-delete leaves the old file in place if the copy fails. A file renamed
                // to its own name stays as it is. Errors are swallowed.
                string newPath = ApplicationData.GetFileName(pathNew, false);
                if (oldPath == newPath)
                    return;
                File.Copy(oldPath, newPath, true);

                File.Delete(oldPath);
            }
            catch (Exception ex)
            {

            }
        }

        public static void SerializeXmlWithPath(object oSerializationObject, string fullPath)
        {
            // The caller supplies the full path; no folders are created and no existing-file
            // action is applied.
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        public static string GetFolderPath(string productFolder, string subProductFolder)
        {
            string secondPath = System.IO.Path.Combine(productFolder, subProductFolder);
            // Returns AppData\<productFolder>\<subProductFolder> without creating it.
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            return System.IO.Path.Combine(ApplicationDataPath, secondPath);
        }

        public static void DeleteFileByFullPath(string fullPath)
        {
            try
            {
                // File.Delete does not throw for a missing file. Any other error, such as a locked
                // file or denied access, is ignored.
                System.IO.File.Delete(fullPath);
            }
            catch (Exception ex)
            {
            }
        }

        public static string CopyFile2IsolatedStorage(string sourceFullFileName, string destinationFileName)
        {
            // Resolving with true deletes any existing destination, so File.Copy without overwrite
            // can proceed. The return value is the destination path, or an empty string when the
            // copy throws.
            string destinationFileNameFull = ApplicationData.GetFileName(destinationFileName, true);

            try
            {
                File.Copy(sourceFullFileName, destinationFileNameFull);
                return destinationFileNameFull;
            }
            catch
            {
            }

            return string.Empty;
        }

        public static void SetLibraryPaths(UIControlledApplication application, string displayName, string libraryPath)
        {
            // Entries under the bare name and under the "T4B " and "T4R " prefixes are removed
            // first, and then the dictionary is read again. The new entry is stored under "T4B "
            // plus displayName.
            RemoveFromLibraryPath(application, displayName);

            IDictionary<string, string> libraryPaths = application.ControlledApplication.GetLibraryPaths();

            displayName = "T4B " + displayName;
            foreach (var item in libraryPaths)
            {
                // If the prefixed entry is still present, it is replaced and written back only
                // when its path differs. When the path is the same, nothing is written.
                if (item.Key.Equals(displayName))
                {
                    if (!item.Value.Equals(libraryPath))
                    {
                        // The method returns right after changing the dictionary, so the foreach
                        // never moves on over the modified collection.
                        libraryPaths.Remove(item);

                        libraryPaths.Add(displayName, libraryPath);
                        application.ControlledApplication.SetLibraryPaths(libraryPaths);
                    }

                    return;
                }
            }

            // No prefixed entry was found, so the entry is added and the whole dictionary is
            // written back.
            libraryPaths.Add(displayName, libraryPath);
            application.ControlledApplication.SetLibraryPaths(libraryPaths);
        }

        public static void RemoveLibraryPath(UIControlledApplication application, string displayName, string libraryPath)
        {
        }

        public static void RemoveFromLibraryPath(UIControlledApplication application, string displayName)
        {
            try
            {
                // Up to three keys may be removed: the bare displayName, "T4B " plus it, and "T4R
                // " plus it. The dictionary is written back only when at least one of them was
                // present, and any error is ignored.
                IDictionary<string, string> libraryPaths = application.ControlledApplication.GetLibraryPaths();

                string displayNameTmp = "T4B " + displayName;

                bool contains = false;
                if (libraryPaths.ContainsKey(displayName))
                {
                    libraryPaths.Remove(displayName);
                    contains = true;
                }

                if (libraryPaths.ContainsKey(displayNameTmp))
                {
                    libraryPaths.Remove(displayNameTmp);
                    contains = true;
                }

                displayNameTmp = "T4R " + displayName;
                if (libraryPaths.ContainsKey(displayNameTmp))
                {
                    libraryPaths.Remove(displayNameTmp);
                    contains = true;
                }

                if (contains)
                {
                    application.ControlledApplication.SetLibraryPaths(libraryPaths);
                }
            }
            catch
            {
            }
        }
    }
}
