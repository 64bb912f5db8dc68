/*
 * Loads and serves localized strings from two text files: a language list (languages.ini) and a
 * per-language file of strings stored by item and page. A caller sizes the tables with an Init
 * overload. Folder builds both file paths from project and code. InitLanguages fills lang and sets
 * number, which bounds the lookups, and GetLanguageFile writes entries into texts. All state is
 * static and shared, and texts is not cleared between loads, so a new language file overwrites
 * only the cells it names.
 */
using System;
using System.IO;

namespace Language {
    public static class Languages {
        #region variables
        public static string version = "1.3.0.3";
        public static string release = "2021-05-19";
        /// <summary>
        /// Capacity of lang; in InitLanguages, lines beyond this many valid entries throw on the
        /// array index and are skipped by the catch.
        /// </summary>
        public static int languages = 10; //max number of languages
        public static string fileIni = @"c:\Adios";
        public static string fileLanguage = @"c:\Adios";
        public static string project = "Adios";
        public static int pages;
        public static int items;
        /// <summary>
        /// Result of InitLanguages: -1 when languages.ini is missing, otherwise the count of parsed
        /// entries; the lookup loops stop at this value.
        /// </summary>
        public static int number;
        public static int mode;

        public static string code = "EN";

        public struct langx //language as read from languages.ini
        {
            public int id;
            public string code;
            public string englishName;
            public string nativeName;
            public string translator;
        }

        /// <summary>
        /// Indexed [item, page], the reverse of the argument order of GetText.
        /// </summary>
        public static string[,] texts;
        public static FileStream fsi;
        public static FileStream fsc;
        public static StreamReader sri;
        public static StreamReader src;
        public static StreamWriter swlog;
        public static langx[] lang;
        /// <summary>
        /// Grows with every accepted line of every GetLanguageFile call and is never reset here.
        /// </summary>
        public static string tttt = "";
        public static string text = "";
        #endregion variables

        #region initialization
        //initialization
        public static void Init(int p, int it) {
            // Uses a fixed capacity of ten and does not read languages.ini, so InitLanguages must
            // run before any language lookup.
            languages = 10;
            pages = p;
            items = it;
            mode = 0;//0=win
            lang = new langx[languages];
            //initialize language strings array
            texts = new string[items, pages];
            // Every cell starts as "" so GetText yields an empty string, not null, for items the
            // language file does not define.
            for (int i = 0; i < pages; i++) {
                for (int j = 0; j < items; j++) {
                    texts[j, i] = "";
                }
            }
        }

        /// <summary>
        /// Sizes the tables, then loads languages.ini at once and passes on its result; fileIni
        /// must already be set, for example by Folder.
        /// </summary>
        public static int Init(int il, int p, int it) {
            languages = il;
            pages = p;
            items = it;
            mode = 0; //0=win
            lang = new langx[languages];
            //initialize language strings array
            texts = new string[items, pages];
            for (int i = 0; i < pages; i++) {
                for (int j = 0; j < items; j++) {
                    texts[j, i] = "";
                }
            }
            return InitLanguages();
        }

        /// <summary>
        /// Same sizing as the two-argument form, plus a caller-chosen capacity and mode; the
        /// language list is not loaded.
        /// </summary>
        public static void Init(int il, int p, int it, int md) {
            languages = il;
            pages = p;
            items = it;
            mode = md; //0=win; 1=linux
            lang = new langx[languages];
            //initialize language strings array
            texts = new string[items, pages];
            for (int i = 0; i < pages; i++) {
                for (int j = 0; j < items; j++) {
                    texts[j, i] = "";
                }
            }
        }
        #endregion initialization

        #region ask
        public static string AskVersion() {
            text = "version   " + version + "  " + release;
            return text;
        }

        public static string AskProject() {
            text = "project  " + project;
            return text;
        }

        public static string AskLanguageCode() {
            text = "languageCode   " + code;
            return text;
        }
        #endregion ask

        #region folder
        public static void Project(string p) {
            project = p;
        }

        /// <summary>
        /// Reads code at call time, so Folder must be called again after code changes. Example:
        /// project "Adios" and code "EN" give a language file named AdiosEN.ini.
        /// </summary>
        public static void Folder() {
            string appFolder = Directory.GetCurrentDirectory();
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Programs);

            // Exact, case-sensitive comparison; only when the working directory equals the
            // Programs special folder do both files go under c:\ plus the project name.
            if (string.Compare(appFolder, folder) == 0) {
                fileIni = @"c:\" + project + @"\languages.ini";
                fileLanguage = @"c:\" + project + @"\" + project + code + ".ini";
            } else {
                fileIni = appFolder + @"\languages.ini";
                fileLanguage = appFolder + @"\" + project + code + ".ini";
            }
        }

        public static string GetIniPath() {
            return fileIni;
        }

        public static string GetLanguagePath() {
            return fileLanguage;
        }
        #endregion folder

        #region log
        public static void Log(string txt) {
            ;
        }

        /// <summary>
        /// Returns true when opening fails for any reason, including a missing file, because
        /// FileMode.Open throws then; on success the using block closes the stream at once.
        /// </summary>
        public static bool FileUsed(string file) {
            bool used = false;
            try {
                using (StreamReader sr = new StreamReader(new FileStream(file, FileMode.Open))) {
                }
            } catch {
                used = true;
            }
            return used;
        }

        /// <summary>
        /// The stream fields start null, so this needs both InitLanguages and GetLanguageFile to
        /// have opened their files first.
        /// </summary>
        public static void CloseFiles() {
            sri.Close();
            src.Close();
            fsi.Close();
            fsc.Close();
        }
        #endregion log

        #region version
        public static string GetVersion() {
            return version;
        }

        public static string GetRelease() {
            return release;
        }
        #endregion version

        #region get
        /// <summary>
        /// Indices outside the sizes passed to Init throw IndexOutOfRangeException.
        /// </summary>
        public static string GetText(int page, int item) {
            return texts[item, page];
        }

        /// <summary>
        /// Item 0 of a page holds a count and the next that many items are joined, each followed by
        /// "\n". Example: items "2", "a", "b" give "a\nb\n". A non-numeric count beeps and yields
        /// "".
        /// </summary>
        public static string GetMultiText(int page) {
            string s = "";
            int pos = 0;
            s = texts[pos, page];
            int nr;
            try {
                nr = int.Parse(s);
            } catch {
                Console.Beep();
                nr = 0;
            }
            s = "";
            for (int i = 0; i < nr; i++) {
                try {
                    pos++;
                    s = s + texts[pos, page] + "\n";
                } catch {
                    // An item index past the table beeps and is skipped, so the result can hold
                    // fewer lines than the count.
                    Console.Beep();
                }
            }
            return s;
        }
        #endregion get

        #region languages
        /// <summary>
        /// Returns the id read from the file, not the array slot, or -1 when no code matches
        /// exactly; with number at -1 the loop never runs.
        /// </summary>
        public static int GetLanguageID(string code) {
            string c;
            int id = -1;
            int n;

            n = GetNumberOfLanguages();
            for (int i = 0; i < n; i++) {
                c = lang[i].code;
                if (string.Compare(code, c) == 0) {
                    id = lang[i].id;
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Takes an array slot, not a file id; both match only when the file lists ids in slot
        /// order from zero.
        /// </summary>
        public static string GetEnglishName(int id) {
            return lang[id].englishName;
        }

        public static int InitLanguages() {
            int pos = 0;
            string c, e, f, t;
            bool exist;

            exist = File.Exists(fileIni);
            // Every slot is reset first so a shorter file leaves blank entries whose id equals the
            // slot index.
            for (int i = 0; i < lang.Length; i++) {
                lang[i].id = i;
                lang[i].code = "";
                lang[i].englishName = "";
                lang[i].nativeName = "";
                lang[i].translator = "";
            }
            if (exist) {
                fsi = new FileStream(fileIni, FileMode.Open);
                sri = new StreamReader(fsi);
                pos = 0;
                while (sri.Peek() != -1) {
                    string s1 = sri.ReadLine();
                    string r1;
                    int index;
                    string tekst;
                    // Text from the first ';' on is a comment; lines that are empty after this are
                    // ignored.
                    index = s1.IndexOf(';');
                    if (index >= 0) {
                        r1 = s1.Substring(0, index);
                    } else {
                        r1 = s1;
                    }
                    if (r1.Length > 0) {
                        try {
                            // Expected layout: two-digit id at 0-1, code at 3-4, text from 6 as
                            // English name "/" native name ":" translator. Example "01 EN
                            // English/English:Ann" gives id 1, code EN, translator Ann.
                            c = r1.Substring(0, 2);
                            t = r1.Substring(3, 2);

                            r1 = r1.Substring(6);
                            // A bad id, a short line or a missing "/" or ":" (IndexOf returns -1,
                            // so Substring throws) skips the line; pos moves only after a full
                            // parse, so the next valid line overwrites any partly filled slot.
                            lang[pos].id = int.Parse(c);
                            lang[pos].code = t;
                            index = r1.IndexOf(@"/");
                            e = r1.Substring(0, index);
                            lang[pos].englishName = e;
                            r1 = r1.Substring(++index);
                            index = r1.IndexOf(":");
                            f = r1.Substring(0, index);
                            lang[pos].nativeName = f;
                            tekst = r1.Substring(++index);
                            lang[pos].translator = tekst;
                            pos++;
                        } catch {
                            continue;
                        }
                    }
                }
                sri.Close();
                fsi.Close();
            } else {
                // -1 separates a missing file from an existing file with no valid lines, which
                // gives 0.
                pos = -1;
            }
            number = pos;
            return pos;
        }

        public static int GetNumberOfLanguages() {
            return number;
        }

        public static string GetLanguageCode(int id) {
            return lang[id].code;
        }

        public static string GetLanguageTranslator(int id) {
            return lang[id].translator;
        }
        #endregion languages

        #region file
        /// <summary>
        /// Returns only whether the file exists; lines that fail to parse are skipped silently.
        /// </summary>
        public static bool GetLanguageFile(string fileName) {
            bool exist;

            exist = File.Exists(fileName);
            int nr = 0;
            if (exist) {
                fsc = new FileStream(fileName, FileMode.Open);
                src = new StreamReader(fsc);
                while (src.Peek() != -1) {
                    int p;
                    int i;
                    int pos;
                    string k;
                    string r;
                    string s;
                    string l;
                    string t;

                    l = src.ReadLine();
                    int index = l.IndexOf(';');
                    if (index >= 0) {
                        r = l.Substring(0, index);
                    } else {
                        r = l;
                    }
                    if (r.Length > 0) {
                        try {
                            ++nr;
                            // Layout: item number at 0-1, page number at 3-4, a key from 6 up to
                            // "=", then the text after "=" with its first character dropped.
                            // Example "05 02 Title= Hello" stores "Hello" at item 5, page 2.
                            k = r.Substring(0, 2);
                            s = r.Substring(3, 2);
                            pos = r.IndexOf(@"=");
                            // A line with no "=" is counted but stores nothing. An "=" before
                            // position 6, or one at the end of the line, makes Substring throw, so
                            // the line is skipped.
                            if (pos > 0) {
                                string s1 = r.Substring(6, pos - 6);
                                pos++;
                                t = r.Substring(pos);
                                t = t.Substring(1);
                                p = string.Compare(s1, t);
                                i = int.Parse(k);
                                int j = int.Parse(s);
                                // Indices outside the table throw and the line is skipped.
                                texts[i, j] = t;
                                // Logs the raw line prefixed by zero-padded item and page, such as
                                // "05:02".
                                tttt = tttt + "\n" + i.ToString().PadLeft(2, '0') + ":" + j.ToString().PadLeft(2, '0') + "  " + l;
                            }
                        } catch {
                            continue;
                        }
                    }
                }
                src.Close();
                fsc.Close();
            }
            return exist;
        }

        public static string GetContent() {
            return tttt;
        }
        #endregion file

        /// <summary>
        /// Unlike GetLanguageID, returns the array slot of the first exact code match, or -1.
        /// </summary>
        public static int LanguageNumber(string code) {
            int no = -1;
            string c;

            for (int i = 0; i < number; i++) {
                c = lang[i].code;
                if (string.Compare(code, c) == 0) {
                    no = i;
                    break;
                }
            }
            return no;
        }
    }
}
