/*
 * Checks the static Languages class against small files written into a fresh temp folder. It
 * covers reading languages.ini, loading one language's text file, and telling whether another
 * stream holds a file locked. The constructor makes that folder current and sets project Test and
 * code NL before every test, and Dispose restores the old folder and deletes the new one.
 */
using System;
using System.IO;
using Language;
using Xunit;

namespace Tests {
    // Languages is static and Folder() reads the current directory, so these tests run one at a
    // time, each in a temp folder of its own.
    [Collection("Languages")]
    public class LanguagesTests : IDisposable {
        private readonly string before = Directory.GetCurrentDirectory();
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public LanguagesTests() {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            Languages.Project("Test");
            Languages.code = "NL";
            Languages.Folder();
        }

        public void Dispose() {
            Directory.SetCurrentDirectory(before);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void InitReadsTheLanguagesList() {
            File.WriteAllLines("languages.ini", new[] {
                "01 EN English/English:Ann",
                "; a comment",
                "08 DE German",
                "07 NL Dutch/Nederlands:Bob" });

            // A count of 2, with NL at index 1, means one of the three lines that are not comments
            // goes uncounted.
            Assert.Equal(2, Languages.Init(10, 3, 10));
            Assert.Equal("NL", Languages.GetLanguageCode(1));
            Assert.Equal("Dutch", Languages.GetEnglishName(1));
            Assert.Equal("Bob", Languages.GetLanguageTranslator(1));
            // GetLanguageID gives the number at the start of the line (07 gives 7), while
            // LanguageNumber gives the index in the list; both match codes case-sensitively and
            // give -1 for an unknown code.
            Assert.Equal(7, Languages.GetLanguageID("NL"));
            Assert.Equal(1, Languages.LanguageNumber("NL"));
            Assert.Equal(-1, Languages.GetLanguageID("nl"));
            Assert.Equal(-1, Languages.LanguageNumber("nl"));

            File.Delete("languages.ini");
            // Without languages.ini, Init reports -1.
            Assert.Equal(-1, Languages.Init(10, 3, 10));
        }

        [Fact]
        public void GetLanguageFileStoresTheTexts() {
            // Project Test plus code NL names the file that GetLanguagePath is expected to point
            // at; each line is item, page, a key ending in = and then the text.
            File.WriteAllLines("TestNL.ini", new[] {
                "; item page key= text",
                "01 00 title= Hallo",
                "03 00 no equals sign",
                "10 00 beyond= te ver",
                "02 00 after= daarna",
                "00 02 count= 2",
                "01 02 a= een",
                "02 02 b= twee" });
            Languages.Init(10, 3, 10);

            Assert.True(Languages.GetLanguageFile(Languages.GetLanguagePath()));
            Assert.Equal("Hallo", Languages.GetText(0, 1));
            // Item 3 has no = sign and reads as empty, and the line after the item-10 line is
            // still stored, as item 2 gives daarna.
            Assert.Equal("", Languages.GetText(0, 3));
            Assert.Equal("daarna", Languages.GetText(0, 2));
            // Each item of page 2 from 1 on is followed by \n, and the count= line at item 00 is
            // not part of the result.
            Assert.Equal("een\ntwee\n", Languages.GetMultiText(2));
            // A language file that does not exist gives false.
            Assert.False(Languages.GetLanguageFile(Path.Combine(folder, "TestFR.ini")));
        }

        [Fact]
        public void FileUsedTellsWhetherTheFileIsHeldOpen() {
            File.WriteAllText("free.txt", "x");

            Assert.False(Languages.FileUsed("free.txt"));
            // FileShare.None keeps every other open out, so FileUsed must report the file used
            // until this stream is disposed.
            using (new FileStream("free.txt", FileMode.Open, FileAccess.Read, FileShare.None)) {
                Assert.True(Languages.FileUsed("free.txt"));
            }
        }
    }
}
