using System;
using System.Linq;
using System.IO;
using TagLib;
using File = System.IO.File;

namespace FileOps
{
    /// <summary>
    /// Moves MP3 files from a source folder into an output folder under new names, returning a
    /// success text or the failure text followed by the exception message.
    /// </summary>
    public class FileOps
    {
        public string ShuffleFiles(string path, string outputpath, string seperator)
        {
            try
            {
                DirectoryInfo folder = new DirectoryInfo(path);
                FileInfo[] files = folder.GetFiles("*.mp3");
                int length = files.Length;

                string[] newfilepaths = new string[length];

                int counter = 0;
                int random = 0;

                while (length > 0)
                {
                    Random rnd = new Random();
                    // Next(0, length) returns a value from 0 up to length - 1,
                    // which is exactly the range of valid array indexes.
                    random = rnd.Next(0, length);

                    // The counter is taken before increment, so names start at 0; e.g. counter 2,
                    // separator " - " and "a.mp3" give outputpath/2 - a.mp3 (the separator of the platform).
                    newfilepaths[counter] = outputpath + Path.DirectorySeparatorChar + counter.ToString() + seperator + files[random].Name;
                    File.Move(files[random].FullName, newfilepaths[counter]);
                    
                    // This removes the file just added so as to prevent repetition; the list is not read
                    // again, as moved files still match when the output folder is the source folder.
                    files = files.Where((file, index) => index != random).ToArray();
                    length = files.Length;

                    // This counter is used to add the track number to the file name
                    // to stop duplicates.
                    counter++;
                }        
                return FeedbackStrings.Success;
            }
            catch (Exception ex)
            {
                return FeedbackStrings.Failure + ex.Message;
            }
        }

        public string OrderFiles(SortByTag selection, string seperator, string path, string outputpath)
        {
            // Not passing a prefix so that the file can be easily copied and added to a usb drive.
            try
            {
                DirectoryInfo folder = new DirectoryInfo(path);
                FileInfo[] files = folder.GetFiles("*.mp3");

                int counter = 0;

                foreach (FileInfo file in files)
                {
                    // The trailing directory separator lets the helper join folder and name by plain
                    // concatenation into the full path.
                    string folderpath = files[counter].DirectoryName + Path.DirectorySeparatorChar;
                    string filename = files[counter].Name;
                    string newFileName = renameFileByTagSelection(selection, seperator, folderpath, filename);

                    string newFilePath = outputpath + Path.DirectorySeparatorChar + newFileName;
                    string outputFolder = Path.GetFullPath(outputpath + Path.DirectorySeparatorChar);
                    // Tag text can contain "..", slashes or a rooted path, so the resolved target
                    // must still sit inside the output folder; the move is refused and the run
                    // stops before that file leaves the source.
                    if (!Path.GetFullPath(newFilePath).StartsWith(outputFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("The new name of " + filename + " leads outside the output folder.");
                    }

                    // Files already moved stay in the output folder if a later file fails; there
                    // is no rollback, and the error text is returned.
                    File.Move(files[counter].FullName, newFilePath);
                    counter++;
                }

                return FeedbackStrings.Success;
            }
            catch (Exception ex)
            {
                return FeedbackStrings.Failure + ex.Message;
            }
        }

        /// <summary>
        /// Returns the chosen tag value, the separator and the original name; an empty AlbumArtists
        /// or Genres array makes the [0] lookup throw, which the caller reports as a failure.
        /// </summary>
        private string renameFileByTagSelection(SortByTag selection, string seperator, string folderPath, string fileName)
        {
            switch (selection)
            {
                case SortByTag.ByAlbum:
                    TagLib.File Album = TagLib.File.Create(folderPath + fileName);
                    return Album.Tag.Album + seperator + fileName;
                case SortByTag.ByAlbumArtist:
                    TagLib.File AlbumArtist = TagLib.File.Create(folderPath + fileName);
                    return AlbumArtist.Tag.AlbumArtists[0] + seperator + fileName;
                case SortByTag.ByBitRate:
                    TagLib.File BitRate = TagLib.File.Create(folderPath + fileName);
                    return BitRate.Properties.AudioBitrate +seperator+ fileName;
                case SortByTag.ByComments:
                    TagLib.File Comment = TagLib.File.Create(folderPath + fileName);
                    return Comment.Tag.Comment + seperator + fileName;
                case SortByTag.ByGenre:
                    TagLib.File Genre = TagLib.File.Create(folderPath + fileName);
                    return Genre.Tag.Genres[0] + seperator + fileName;
                case SortByTag.ByLength:
                    TagLib.File length = TagLib.File.Create(folderPath + fileName);
                    // Colons are not allowed in file names on Windows or FAT drives, so dots stand in for them.
                    return length.Properties.Duration.ToString().Replace(':', '.') + seperator + fileName;
                case SortByTag.ByPublisher:
                    TagLib.File Publisher = TagLib.File.Create(folderPath + fileName);
                    return Publisher.Tag.Publisher + seperator + fileName;
                case SortByTag.ByTitle:
                    TagLib.File Title = TagLib.File.Create(folderPath + fileName);
                    return Title.Tag.Title + seperator + fileName;
                case SortByTag.ByYear:
                    TagLib.File Year = TagLib.File.Create(folderPath + fileName);
                    return Year.Tag.Year.ToString() + seperator + fileName;
                // Any value without its own case, such as an integer cast to SortByTag, prefixes
                // the track number.
                default:
                    TagLib.File Track = TagLib.File.Create(folderPath + fileName);
                    return Track.Tag.Track.ToString() + seperator + fileName;
            }      
        }
    }

    public enum SortByTag { ByTitle, ByComments, ByAlbumArtist, ByAlbum, ByYear, ByGenre, ByLength, ByBitRate, ByPublisher};
}
