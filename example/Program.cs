/*
 * Prints the number, English name and translator of each language that Init counts for the Example
 * project, then loads the texts of the chosen language and prints two of them. The code comes from
 * the first argument, and the exit code is 1 when that code is not in the list.
 */
using System;
using Language;

namespace Example {
    public static class Program {
        // Usage: Example.exe [code], run from this folder; the code is EN when none is given.
        public static int Main(string[] args) {
            Languages.Project("Example");
            Languages.code = args.Length > 0 ? args[0] : "EN";
            Languages.Folder();
            // Init gives -1 when languages.ini is missing, as the tests expect, so the loop then
            // prints nothing.
            int n = Languages.Init(10, 2, 10);
            for (int i = 0; i < n; i++) {
                Console.WriteLine(Languages.GetLanguageCode(i) + "  " + Languages.GetEnglishName(i) + "  " + Languages.GetLanguageTranslator(i));
            }
            if (Languages.LanguageNumber(Languages.code) < 0) {
                Console.WriteLine("Language " + Languages.code + " is not in " + Languages.GetIniPath());
                return 1;
            }
            Languages.GetLanguageFile(Languages.GetLanguagePath());
            Console.WriteLine(Languages.GetText(0, 1));
            Console.Write(Languages.GetMultiText(1));
            return 0;
        }
    }
}
