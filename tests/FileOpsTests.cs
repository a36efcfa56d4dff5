/*
 * Tests FileOps against real MP3 files written into per-test temporary folders. WriteMp3 builds a
 * minimal file and tags it through TagLib, each test calls ShuffleFiles or OrderFiles, and Names
 * then lists the folders to show which files moved and how they were renamed. Each test checks
 * both the returned feedback text and the folder contents, so a failed call is also expected to
 * leave the source file in place.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FileOps.Tests
{
    public class FileOpsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty source and
        /// output folders.
        /// </summary>
        private readonly string source = Directory.CreateTempSubdirectory().FullName;
        private readonly string output = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            // The recursive delete also removes files that a failing test left behind.
            Directory.Delete(source, true);
            Directory.Delete(output, true);
        }

        // Ten MPEG-1 layer III frames at 128 kbit/s and 44.1 kHz, then the tags set through TagLib.
        private string WriteMp3(string name, Action<TagLib.Tag> setTags = null)
        {
            string path = Path.Combine(source, name);
            // 417 bytes is floor(144 × 128000 / 44100), the length of one unpadded frame at this
            // bit rate and sample rate; every byte after the header stays zero.
            byte[] frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
            File.WriteAllBytes(path, Enumerable.Repeat(frame, 10).SelectMany(b => b).ToArray());
            using (TagLib.File mp3 = TagLib.File.Create(path))
            {
                // Every file gets a title, so only tags left unset by setTags can be missing.
                mp3.Tag.Title = "Song";
                setTags?.Invoke(mp3.Tag);
                mp3.Save();
            }
            return path;
        }

        /// <summary>
        /// Sorting makes the comparisons independent of the order in which the directory is listed.
        /// </summary>
        private static string[] Names(string folder) =>
            Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [Fact]
        public void ShuffleFiles_MovesEveryFileUnderACounterFromZero()
        {
            foreach (string name in new[] { "a.mp3", "b.mp3", "c.mp3" }) WriteMp3(name);

            Assert.Equal(FeedbackStrings.Success, new FileOps().ShuffleFiles(source, output, " - "));

            Assert.Empty(Names(source));
            string[] moved = Names(output);
            // The first four characters are a one-digit counter plus the " - " separator, so this
            // check holds only for fewer than ten files.
            Assert.Equal(new[] { "0 - ", "1 - ", "2 - " }, moved.Select(n => n.Substring(0, 4)));
            // Which original name receives which counter is not fixed, so only the sorted
            // remainders are compared.
            Assert.Equal(new[] { "a.mp3", "b.mp3", "c.mp3" }, moved.Select(n => n.Substring(4)).OrderBy(n => n));
        }

        [Fact]
        public void ShuffleFiles_OutputIsSourceFolder_RenamesEachFileOnce()
        {
            foreach (string name in new[] { "a.mp3", "b.mp3" }) WriteMp3(name);

            Assert.Equal(FeedbackStrings.Success, new FileOps().ShuffleFiles(source, source, " - "));

            string[] moved = Names(source);
            Assert.Equal(new[] { "0 - ", "1 - " }, moved.Select(n => n.Substring(0, 4)));
            Assert.Equal(new[] { "a.mp3", "b.mp3" }, moved.Select(n => n.Substring(4)).OrderBy(n => n));
        }

        [Fact]
        public void ShuffleFiles_MissingOutputFolder_ReturnsFailureAndLeavesFiles()
        {
            WriteMp3("a.mp3");

            string result = new FileOps().ShuffleFiles(source, Path.Combine(output, "missing"), " - ");

            Assert.StartsWith(FeedbackStrings.Failure, result);
            // Checks that an exception message follows the Failure text.
            Assert.True(result.Length > FeedbackStrings.Failure.Length);
            Assert.Equal(new[] { "a.mp3" }, Names(source));
        }

        /// <summary>
        /// The cast value 9 expects the track number, 2, which is set below, as the prefix.
        /// </summary>
        [Theory]
        [InlineData(SortByTag.ByTitle, "Song - a.mp3")]
        [InlineData(SortByTag.ByComments, "Note - a.mp3")]
        [InlineData(SortByTag.ByAlbumArtist, "Band - a.mp3")]
        [InlineData(SortByTag.ByAlbum, "Blue - a.mp3")]
        [InlineData(SortByTag.ByYear, "2001 - a.mp3")]
        [InlineData(SortByTag.ByGenre, "Rock - a.mp3")]
        [InlineData(SortByTag.ByLength, "00.00.00.2606250 - a.mp3")]
        [InlineData(SortByTag.ByBitRate, "128 - a.mp3")]
        [InlineData(SortByTag.ByPublisher, "Acme - a.mp3")]
        [InlineData((SortByTag)9, "2 - a.mp3")]
        public void OrderFiles_PrefixesTheSelectedTag(SortByTag selection, string expected)
        {
            WriteMp3("a.mp3", tag =>
            {
                tag.Comment = "Note";
                tag.AlbumArtists = new[] { "Band" };
                tag.Album = "Blue";
                tag.Year = 2001;
                tag.Genres = new[] { "Rock" };
                tag.Publisher = "Acme";
                tag.Track = 2;
            });

            Assert.Equal(FeedbackStrings.Success, new FileOps().OrderFiles(selection, " - ", source, output));

            Assert.Empty(Names(source));
            Assert.Equal(new[] { expected }, Names(output));
        }

        [Fact]
        public void OrderFiles_TagLeadingOutsideOutputFolder_IsRefused()
        {
            // "../x" as a prefix would place the renamed file outside the output folder, so the
            // move must fail and nothing may leave the source folder.
            WriteMp3("a.mp3", tag => tag.Album = "../x");

            Assert.StartsWith(FeedbackStrings.Failure, new FileOps().OrderFiles(SortByTag.ByAlbum, " - ", source, output));

            Assert.Equal(new[] { "a.mp3" }, Names(source));
            Assert.Empty(Names(output));
        }

        [Fact]
        public void OrderFiles_NoGenre_ReturnsFailure()
        {
            // Only the title is set, so the genre tag is empty.
            WriteMp3("a.mp3");

            Assert.StartsWith(FeedbackStrings.Failure, new FileOps().OrderFiles(SortByTag.ByGenre, " - ", source, output));

            Assert.Equal(new[] { "a.mp3" }, Names(source));
        }
    }
}
