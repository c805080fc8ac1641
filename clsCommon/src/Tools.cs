/*
 * Groups the program's static helpers into nested classes by concern. These cover currency and
 * number parsing, date arithmetic, state lookups, help, sort keys for bound book entries and
 * permits, embedded resources, JPEG saving and image scaling, application paths, a top-most
 * message box, gzip files and string helpers. The Pathing properties supply the application folder
 * that Help and Resource build on, and the image loader reads through the resource stream lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace FIRE
{
    /// <summary>
    /// Classes that facilitate the manipulation of data in FIRE.
    /// </summary>
    internal static class Tools
    {
        #region Currency Tools
        /// <param name="Value">Input in a numeric string format (eg 1097.50).</param>
        /// <returns>String formated as currency (eg $1,097.50).</returns>
        public static string FormatedCurrency(string Value)
        {
            // Null, zero and negative values all return null, and a non-null string that is not a
            // number makes decimal.Parse throw. Positive values use the current culture's currency
            // format.
            if (Value != null)
            {
                decimal Test = decimal.Parse(Value);
                if (Test > 0)
                    return Test.ToString("C");
            }
            return null;
        }
        #endregion
        #region Networking Tools
        internal static class Network
        {
            /// <summary>
            /// Component built around MAPI e-mail extensions.
            /// </summary>
            internal static class Email
            {
                public static bool SendImage(string subject, string body, FFL theFFL)
                {
                    return Network.Email.SendImage(string.Empty, subject, body, theFFL);
                }
                /// <summary>
                /// An empty address leaves the recipient list untouched. The message, with the file
                /// attached, is shown through ShowDialog, and the method returns true whatever
                /// happens there.
                /// </summary>
                public static bool SendImage(string toAddress, string subject, string body, FFL theFFL)
                {
                    MapiMailMessage Message = new MapiMailMessage(subject, body);
                    if (toAddress.Length > 0)
                        Message.Recipients.Add(toAddress);
                    Message.Files.Add(theFFL);
                    Message.ShowDialog();
                    return true;
                }
            }
        }
        #endregion
        #region Dates
        internal static class Date
        {
            /// <summary>
            /// Counts every year as 365 days, so two years subtract 730 days regardless of leap
            /// years.
            /// </summary>
            public static DateTime SubtractYears(DateTime date, int numberOfYears)
            {
                return date.Subtract(new System.TimeSpan(365 * numberOfYears, 0, 0, 0));
            }
            public static DateTime SubtractDays(DateTime date, int numberOfDays)
            {
                return date.Subtract(new System.TimeSpan(numberOfDays, 0, 0, 0));
            }
        }
        #endregion
        #region Numbers
        internal static class Numbers
        {
            /// <summary>
            /// Strips dollar signs, commas and spaces before parsing, so $1,097.50 gives 1097.50;
            /// anything still unparseable gives 0 rather than throwing.
            /// </summary>
            public static decimal FormattedCurrencyToDecimal(string formattedCurrency)
            {
                String cleanCurrency = formattedCurrency.Replace("$", "").Replace(",", "").Replace(" ", "");
                decimal result = default(decimal);
                if (decimal.TryParse(cleanCurrency, out result))
                    return result;
                else
                    return default(decimal);
            }
        }
        #endregion
        #region States
        internal static class State
        {
            /// <summary>
            /// Scans the shared States table from row 1 onward, matching the code in column 1 and
            /// returning the name in column 0. The match is exact and case-sensitive, and no match
            /// gives an empty string.
            /// </summary>
            public static string StateCodeToName(string Code)
            {
                for (int s = 1; s < MyDataGridViewCustomColumns.Data.States.GetLength(0); s++)
                {
                    if (MyDataGridViewCustomColumns.Data.States[s, 1] == Code)
                        return MyDataGridViewCustomColumns.Data.States[s, 0];
                }
                return "";
            }
        }
        #endregion
        #region Help
        internal static class Help
        {
            public static void ShowMyHelp()
            {
                Help.ShowMyHelp(false);
            }
            /// <summary>
            /// The help file is looked for beside the application: ApplicationPath ends in a
            /// backslash, so GetDirectoryName returns that folder itself, and C:\App\ gives
            /// C:\App\FIRE.chm. With VerifyOnly it only reports whether the file exists; otherwise
            /// it opens the file and returns true without checking.
            /// </summary>
            public static bool ShowMyHelp(bool VerifyOnly)
            {
                string strRetVal = Path.Combine(Path.GetDirectoryName(FIRE.Tools.Pathing.ApplicationPath), "FIRE.chm");
                if (!VerifyOnly)
                {
                    System.Windows.Forms.Help.ShowHelp(null, string.Format("file://{0}", strRetVal));
                    return true;
                }
                else
                    return File.Exists(strRetVal);
            }
        }
        #endregion
        #region Key
        internal static class Key
        {
            /// <summary>
            /// The date is padded, so 2024-03-05 gives "20240305" followed by the tick count, and
            /// keys sort in date order.
            /// </summary>
            public static string MakeKey(BoundBookEntry Entry, SortedList<string, BoundBookEntry> BoundBookEntries)
            {
                string key = string.Format("{0:0000}{1:00}{2:00}{3}",
                                Entry.Receipt.Date.Year,
                                Entry.Receipt.Date.Month,
                                Entry.Receipt.Date.Day,
                                DateTime.Now.Ticks);
                // If the key is taken, digits are appended cumulatively: K becomes K1, then K12,
                // then K123, until a free key is found.
                int i = 1;
                while (BoundBookEntries.ContainsKey(key))
                {
                    key += i.ToString();
                    i++;
                }
                return key;
            }
            public static string MakeKey(BoundBookEntry Entry, Hashtable BoundBookEntries)
            {
                string key = string.Format("{0:0000}{1:00}{2:00}{3}",
                                Entry.Receipt.Date.Year,
                                Entry.Receipt.Date.Month,
                                Entry.Receipt.Date.Day,
                                DateTime.Now.Ticks);
                int i = 1;
                while (BoundBookEntries.ContainsKey(key))
                {
                    key += i.ToString();
                    i++;
                }
                return key;
            }
            /// <summary>
            /// Builds the key from the permit's state, then the issue date's year, month and day,
            /// then the permit number, and resolves collisions the same way as the entry keys.
            /// </summary>
            public static string MakeKey(Permit Entry, SortedList<string, Permit> Permits)
            {
                string key = string.Format("{3}{0:0000}{1:00}{2:00}{4}",
                                Entry.IssueDate.Year.ToString(),
                                Entry.IssueDate.Month.ToString(),
                                Entry.IssueDate.Day.ToString(),
                                Entry.State,
                                Entry.Number);
                int i = 1;
                while (Permits.ContainsKey(key))
                {
                    key += i.ToString();
                    i++;
                }
                return key;
            }
            /// <summary>
            /// Same key and collision rule as the SortedList overload, checked against a Hashtable.
            /// </summary>
            public static string MakeKey(Permit Entry, Hashtable Permits)
            {
                string key = string.Format("{3}{0:0000}{1:00}{2:00}{4}",
                                Entry.IssueDate.Year.ToString(),
                                Entry.IssueDate.Month.ToString(),
                                Entry.IssueDate.Day.ToString(),
                                Entry.State,
                                Entry.Number);
                int i = 1;
                while (Permits.ContainsKey(key))
                {
                    key += i.ToString();
                    i++;
                }
                return key;
            }
        }
        #endregion
        #region Resource Tools
        internal static class Resource
        {
            /// <summary>
            /// SoundPlayer.Play returns at once and plays on another thread; the stream comes from
            /// the resource assembly lookup below.
            /// </summary>
            public static void PlayResourceSound(string SoundName)
            {
                System.Media.SoundPlayer myPlayer = new System.Media.SoundPlayer(FIRE.Tools.Resource.GetEmbeddedResourceStream(SoundName));
                myPlayer.Play();
            }
            /// <summary>
            /// Retrieves an embedded memory stream from the clsResources.dll file in the same directory
            /// as the currently executing assembly.
            /// Throws a critical exception if it is unable to load the resource assembly.
            /// </summary>
            /// <param name="ResourceName">string name of the embedded resource.</param>
            /// <returns>MemoryStream of the embedded resource</returns>
            public static Stream GetEmbeddedResourceStream(string ResourceName)
            {
                Stream rStream = null;
                try
                {
                    Assembly mInstance = Assembly.LoadFrom(Path.Combine(FIRE.Tools.Pathing.ApplicationPath, "clsResources.dll"));

                    // Find the resource matching because it is stored with an unknown folder structure
                    string strResource = string.Empty;
                    // Takes the first manifest name that contains ResourceName as a substring, so
                    // a short name can match a longer resource; with no match the method returns
                    // null.
                    foreach (string resource in mInstance.GetManifestResourceNames())
                    {
                        if (resource.Contains(ResourceName))
                        {
                            // Found it.
                            strResource = resource;
                            break;
                        }
                    }

                    if (strResource.Length > 0)
                        rStream = mInstance.GetManifestResourceStream(strResource);
                }
                catch (System.Exception e)
                {
                    // The original exception's text is folded into the message, so the underlying
                    // cause travels with the resource name.
                    throw Exception.CreateException("Fire.cs", "Fire()", SeverityLevel.Critical, LogLevel.Event,
                        string.Format("public Error:  Error loading embedded resource '{0}'. {1}", ResourceName, e));
                }
                return rStream;
            }
            /// <summary>
            /// Converts a memory stream into an image.
            /// </summary>
            /// <param name="ResourceName">name of the embedded resource.</param>
            /// <returns>Image representation of the embedded resource.</returns>
            public static System.Drawing.Image GetEmbeddedResourceImage(string ResourceName)
            {
                System.Drawing.Image rImage = null;
                try
                {
                    // The pixels are copied into a new Bitmap so that both the stream and the
                    // decoded image can be disposed; a GDI+ image loaded from a stream otherwise
                    // needs that stream kept open. A missing resource gives a null stream, which
                    // FromStream rejects, and the catch reports that as a critical FIRE exception.
                    using (Stream Resource = GetEmbeddedResourceStream(ResourceName))
                    using (System.Drawing.Image Loaded = System.Drawing.Image.FromStream(Resource))
                        rImage = new Bitmap(Loaded);
                }
                catch (System.Exception e)
                {
                    throw (new FIRE.Exception(SeverityLevel.Critical, LogLevel.Event, e, "unable to find resource " + ResourceName));
                }
                return rImage;
            }
            /// <summary>
            /// Each read loads a fresh image, so callers own what they get and must dispose it.
            /// </summary>
            public static System.Drawing.Image NoImageImageNoText
            {
                get { return GetEmbeddedResourceImage("No_image_available_NT.png"); }
            }
            public static System.Drawing.Image NoImageImage
            {
                get { return GetEmbeddedResourceImage("No_image_available.png"); }
            }
        }
        #endregion
        #region Image Tools
        internal static class Image
        {
            /// <summary>
            /// Saves at quality 100, the top of the JPEG encoder's quality scale.
            /// </summary>
            public static void SaveJpeg(String path, System.Drawing.Image img)
            {
                Tools.Image.SaveJpeg(path, img, 100);
            }
            /// <summary>
            /// Encodes into memory first, then writes the bytes to path, creating or overwriting
            /// the file; quality is the JPEG encoder's 0 to 100 setting.
            /// </summary>
            public static void SaveJpeg(String path, System.Drawing.Image img, int quality)
            {
                // create an encoder parameter
                EncoderParameter parameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                // get the associated codec
                ImageCodecInfo codecInfo = getEncoderInfo("image/jpeg");
                // create an encoder parameters
                EncoderParameters parameters = new EncoderParameters(1);
                // set the parameter into the encoder parameters
                parameters.Param[0] = parameter;
                // create a stream
                MemoryStream ms = new MemoryStream();
                // create the file in the location
                FileStream f = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                // save image to the memory as a jpeg with parameters
                img.Save(ms, codecInfo, parameters);
                // get the byte array from the memory
                byte[] bytes = ms.ToArray();
                // write the byte array to the file
                f.Write(bytes, 0, bytes.Length);
                // close objects
                ms.Close();
                f.Close();
            }

            /// <summary>
            /// Returns the first installed encoder whose MIME type matches exactly, or null when
            /// none does.
            /// </summary>
            private static ImageCodecInfo getEncoderInfo(string mimeType)
            {
                // Get image codecs for all image formats 
                ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
                // Find the correct image codec
                for (int i = 0; i < codecs.Length; i++)
                    if (codecs[i].MimeType == mimeType)
                        return codecs[i];
                return null;
            }
            /// <summary>
            /// Returns a width-by-height bitmap painted with the transparent brush; the caller owns
            /// it.
            /// </summary>
            internal static System.Drawing.Image BlankImage(int width, int height)
            {
                Bitmap bmp = new Bitmap(width, height);

                Graphics g = Graphics.FromImage(bmp);
                g.FillRectangle(System.Drawing.Brushes.Transparent, 0, 0, width, height);
                g.Dispose();
                return bmp;
            }
            /// <summary>
            /// Resizes an image to fit maximum dimensions while maintaining aspect ratio.
            /// </summary>
            public static System.Drawing.Image scaleImage(System.Drawing.Image oldImage, int desiredImageWidth, int desiredImageHeight)
            {
                // Resamples into a new bitmap; the source image is left as it is and still belongs
                // to the caller.
                Size newDimensions = getScaledImageDimensions(oldImage.Width, oldImage.Height,
                    desiredImageWidth, desiredImageHeight);
                return new Bitmap(oldImage, newDimensions.Width, newDimensions.Height);
            }
            /// <summary>
            /// Determines how an image should be resized while maintaining aspect ratio.
            /// </summary>
            public static Size getScaledImageDimensions(int currentImageWidth, int currentImageHeight, int desiredImageWidth, int desiredImageHeight)
            {
                // Picks a ratio from the two orientations, then caps it so both sides fit. A
                // 400x200 source into 100x300 goes landscape to portrait: 100/400 = 0.25, and the
                // cap min(0.25, 1.5) keeps 0.25, giving 100x50. A 200x400 source into 150x200
                // starts at 0.75, but 200/400 = 0.5 wins, giving 100x200. A 100x50 source into
                // 400x300 is enlarged by 4 to 400x200. Square sources take the landscape branch,
                // and sizes are truncated to whole pixels.
                double ratio = 0;
                // Determine what is portrait and landscape.
                if (currentImageHeight > currentImageWidth)
                {
                    if (desiredImageHeight > desiredImageWidth)
                    {
                        // Portrait to Portrait
                        ratio = (double)desiredImageWidth / (double)currentImageWidth;
                    }
                    else
                    {
                        // Portrait to Landscape
                        ratio = (double)desiredImageHeight / (double)currentImageHeight;
                    }
                }
                else
                {
                    if (desiredImageHeight >= desiredImageWidth)
                    {
                        // Landscape to Portrait
                        ratio = (double)desiredImageWidth / (double)currentImageWidth;
                    }
                    else
                    {
                        // Land to Land
                        ratio = (double)desiredImageHeight / (double)currentImageHeight;
                    }
                }
                // Same-shaped source and target can still overflow the other side: fit both.
                ratio = Math.Min(ratio, Math.Min((double)desiredImageWidth / currentImageWidth, (double)desiredImageHeight / currentImageHeight));
                return new Size((int)(currentImageWidth * ratio), (int)(currentImageHeight * ratio));
            }
        }
        #endregion
        #region Pathings
        internal static class Pathing
        {
            /// <summary>
            /// When set, replaces the executable's folder as ApplicationPath.
            /// </summary>
            public static string _InstallingPath = string.Empty;

            /// <summary>
            /// Always ends in a backslash, so callers can append file names directly.
            /// </summary>
            public static string ApplicationPath
            {
                get
                {
                    string Path = _InstallingPath.Length > 0 ?
                        _InstallingPath : System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                    if (!Path.EndsWith("\\"))
                        Path += "\\";
                    return Path;
                }
            }
            public static string AppDataDirectory
            {
                get
                {
                    string Path = Application.LocalUserAppDataPath;
                    if (!Path.EndsWith("\\"))
                        Path += "\\";
                    return Path;
                }
            }
            /// <summary>
            /// Creates the Temp folder under the per-user application data path on each read if it
            /// is missing, and returns the path with a trailing backslash.
            /// </summary>
            public static string AppTempDirectory
            {
                get
                {
                    string Path = System.IO.Path.Combine(AppDataDirectory, "Temp");
                    if (!Directory.Exists(Path))
                    {
                        Directory.CreateDirectory(Path);
                    }
                    if (!Path.EndsWith("\\"))
                        Path += "\\";
                    return Path;
                }
            }
            /// <summary>
            /// GetTempFileName creates an empty file to reserve the name; deleting it leaves only a
            /// unique path for the caller to create.
            /// </summary>
            public static string MakeTempFile
            {
                get
                {
                    string rstr = Path.GetTempFileName();
                    if (File.Exists(rstr)) File.Delete(rstr);
                    return rstr;
                }
            }
        }
        #endregion
        #region MessageBox
        public static class TopMostMessageBox
        {
            public static DialogResult Show(string message)
            {
                return Tools.TopMostMessageBox.Show(message, string.Empty, MessageBoxButtons.OK);
            }
            public static DialogResult Show(string message, string title)
            {
                return Tools.TopMostMessageBox.Show(message, title, MessageBoxButtons.OK);
            }
            /// <summary>
            /// Owns the message box with a 1x1 form that has no taskbar entry and is set TopMost,
            /// so the box opens above other windows; the form is disposed once the box closes.
            /// </summary>
            public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
            {
                Form topmostForm = new Form();
                topmostForm.Size = new System.Drawing.Size(1, 1);
                topmostForm.StartPosition = FormStartPosition.Manual;
                System.Drawing.Rectangle rect = SystemInformation.VirtualScreen;
                topmostForm.Location = new System.Drawing.Point(rect.Bottom + 10, rect.Right + 10);
                topmostForm.ShowInTaskbar = false;
                topmostForm.Show();
                topmostForm.Focus();
                topmostForm.BringToFront();
                topmostForm.TopMost = true;
                DialogResult result = MessageBox.Show(topmostForm, message, title, buttons);
                topmostForm.Dispose();
                return result;
            }
        }
        #endregion
        #region Files
        internal static class Files
        {
            /// <summary>
            /// Copies the input in chunks of at most 4096 bytes, counting down the bytes left; an
            /// empty input gives a 0-byte buffer and an empty gzip stream. Closing the GZipStream
            /// also closes the output file, and the method returns true whenever it completes.
            /// </summary>
            public static bool ZipFile(string InputFile, string OutputFileName)
            {
                FileStream sourceFile = new FileStream(InputFile, FileMode.Open);
                FileStream destFile =
                    new FileStream(OutputFileName, FileMode.Create);
                GZipStream compStream = new GZipStream(
                    destFile, CompressionMode.Compress);

                int bufferSize =
                    sourceFile.Length > 4096L ? 4096 : Convert.ToInt32(sourceFile.Length);
                byte[] bytes = new byte[bufferSize];
                long byteCount = sourceFile.Length;
                while (byteCount > 0)
                {
                    // Read may return fewer bytes than asked for; only that many are written and
                    // subtracted.
                    int i = sourceFile.Read(bytes, 0, bytes.GetLength(0));
                    compStream.Write(bytes, 0, i);
                    byteCount -= i;
                }
                compStream.Close();
                sourceFile.Close();
                return true;
            }

            /// <summary>
            /// Writes the compressed copy beside the source as its full name plus .gz, so
            /// report.doc gives report.doc.gz and any existing file of that name is replaced; the
            /// source is kept.
            /// </summary>
            public static void Compress(FileInfo fi)
            {
                // Get the stream of the source file.
                using (FileStream inFile = fi.OpenRead())
                {
                    // Prevent compressing hidden and already compressed files.
                    if ((File.GetAttributes(fi.FullName) & FileAttributes.Hidden)
                            != FileAttributes.Hidden & fi.Extension != ".gz")
                    {
                        // Create the compressed file.
                        using (FileStream outFile =
                                    File.Create(fi.FullName + ".gz"))
                        {
                            using (GZipStream Compress =
                                new GZipStream(outFile,
                                CompressionMode.Compress))
                            {
                                // Copy the source file into
                                // the compression stream.
                                inFile.CopyTo(Compress);

                                Console.WriteLine("Compressed {0} from {1} to {2} bytes.",
                                    fi.Name, fi.Length.ToString(), outFile.Length.ToString());
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// Writes the decompressed copy beside the source, named by dropping the last
            /// extension, and replaces any file already there; the .gz file is kept.
            /// </summary>
            public static void Decompress(FileInfo fi)
            {
                // Get the stream of the source file.
                using (FileStream inFile = fi.OpenRead())
                {
                    // Get original file name, for example
                    // "report.doc" from report.doc.gz.
                    string curFile = fi.FullName;
                    string origName = curFile.Remove(curFile.Length - fi.Extension.Length);

                    //Create the decompressed file.
                    using (FileStream outFile = File.Create(origName))
                    {
                        using (GZipStream Decompress = new GZipStream(inFile,
                                CompressionMode.Decompress))
                        {
                            // Copy the decompression stream 
                            // into the output file.
                            Decompress.CopyTo(outFile);

                            Console.WriteLine("Decompressed: {0}", fi.Name);

                        }
                    }
                }
            }
        }
        #endregion

        public class Strings
        {
            /// <summary>
            /// Looks for a public field of t whose name matches Value exactly, case included, and
            /// returns its static value; no match throws a critical FIRE exception.
            /// </summary>
            public static object StringToEnum(Type t, string Value)
            {
                foreach(FieldInfo fi in t.GetFields())
                {
                    if(fi.Name == Value)
                        return fi.GetValue(null);
                }
                throw new FIRE.Exception(SeverityLevel.Critical, LogLevel.Event, null, string.Format("Can't convert {0} to {1}", Value, t.ToString()));
            }
            public static string RemoveCrLf(string theString)
            {
                // The group is non-capturing because Regex.Split would otherwise put the line
                // breaks back into the result; joining the pieces with nothing turns a\r\nb\nc
                // into abc.
                return string.Join(string.Empty, Regex.Split(theString, @"(?:\r\n|\n|\r)")); 
            }
        }
    }
}
