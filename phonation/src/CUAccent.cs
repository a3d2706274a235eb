/*
 * Puts stress marks into Russian and Ukrainian words found by the morphological dictionary and can
 * also turn them into transcriptions. pAccent and tAccent look a word up through TMorph. For each
 * form found, they read its accent type, its packed stress positions and its grammar code, then
 * call putAccent. putAccent edits the word by inserting a combining accent character after each
 * stressed vowel. tAccent and TranscrUni also read per-word limits from the optional acminor and
 * tirreg tables and pass them to the shared CUTranscribe instance. The constructor must succeed in
 * loading the accent-type table; the other two tables may be missing.
 */
using mfdb;
using System;
using System.Collections;

namespace phonation {
    /// <summary>
    /// Класс предназначен для восстановления информации об ударении в словах,
    /// найденных в словаре
    /// </summary>
    public class CUAccent: IDisposable {

        /// <summary>
        /// Accent-type table keyed by accent type. Each row holds a grammar code in column 1 and
        /// four position shifts in columns 2 to 5, which putAccent reads. It is always loaded in a
        /// constructed object, so Dispose does not check it for null.
        /// </summary>
        public CDataIndex atype;
        public CDataIndex tirreg; // таблица неправильного ударения
        public CDataIndex acminor; // таблица минимального ударения
        public TMorph mrph;      //словарь
        /// <summary>
        /// Letters treated as vowels. InVocal returns a letter's index in this array, so only
        /// membership matters to the counting methods.
        /// </summary>
        protected char[] avocal; // гласные буквы
        public CUTranscribe transcr; // транскрибтор

        /// <summary>
        /// Loads the three index tables with the same flag afl and keeps the vowel list and
        /// dictionary by reference. An error while loading the accent-type table escapes the
        /// constructor. Errors in the other two tables are swallowed, and the table field is left
        /// null.
        /// </summary>
        public CUAccent(string atype_r, string atype_h, // таблица ударений типа Accent.dat
            string acminor_r, string acminor_h, // таблица ограничений на минимальное ударение леммы - AcMinor.dat
            string tirreg_r, string tirreg_h, // таблица неправильного ударения - TIrreg.dat
            char[] vocal, TMorph md, int afl) {

            mrph = md; avocal = vocal; transcr = new CUTranscribe();
            // загружаем таблицу 
            try {
                // Failure here aborts construction, which is why later code uses atype without
                // null checks.
                atype = new CDataIndex(atype_r, atype_h, afl);
            }
            catch (Exception ex) {
                throw ex;
            }
            try {
                // A missing irregular-stress table is tolerated. tAccent and TranscrUni then leave
                // transcription slots 5 and 6 at zero.
                tirreg = new CDataIndex(tirreg_r, tirreg_h, afl);
            }
            catch {
                tirreg = null;
            }
            try {
                // A missing minimal-accent table is tolerated. Transcription slots 0 to 4 then
                // stay zero.
                acminor = new  CDataIndex(acminor_r, acminor_h, afl);
            }
            catch {
                acminor = null;
            }

        }
        /// <summary>
        /// Releases the loaded tables. The two optional tables are disposed only if their loading
        /// succeeded.
        /// </summary>
        public void Dispose() {
            avocal = null; atype.Dispose();
            if (tirreg != null) tirreg.Dispose();
            if (acminor != null) acminor.Dispose();
        }
        /// <summary>
        /// Linear search of avocal. Returns the letter's index in the vowel list, or -1 for a
        /// non-vowel.
        /// </summary>
        private int InVocal(char chr) {

            for (int j = 0; j < avocal.Length; j++) {
                if (avocal[j] == chr) {
                    return j;
                }
            }
            return -1;
        }
        /// <summary>
        /// возвращает количество гласных 
        /// </summary>
        private int GetNVocal(string wrd) {
            int nvocal = 0;
            // Each occurrence counts, so for "мама" with а in the list the result is 2.
            for (int j = 0; j < wrd.Length; j++) {
                if (InVocal(wrd[j]) != -1) {
                    nvocal++;
                }
            }
            return nvocal;
        }
        /// <summary>
        /// функция возвращает позицию гласной с заданным порядковым номером (0, если такой нет)
        /// </summary>
        private int GetVocal(string wrd, int number) {

            int nvocal = 0;

            // Guards against numbers that cannot be reached. The value 0 also comes back for a
            // vowel at index 0, so callers must check wrd[0] to tell the two cases apart.
            if (wrd.Length < number) {
                return 0;
            }
            if (number <= 0) {
                return 0;
            }

            for (int j = 0; j < wrd.Length; j++) {
                if (InVocal(wrd[j]) >= 0) {
                    nvocal++;
                    if (nvocal == number) {
                        return j;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// функция проставляет ударения в слове
        /// </summary>
        /// <param name="wrd">слово</param>
        /// <param name="indx">Позиция параметра</param>
        /// <param name="gram">Граммема для исследуемого слова</param>
        /// <param name="ingram">Количество приложительных граммем</param>
        /// <param name="part">Часть речи</param>
        /// <param name="actype">тип ударения</param>
        /// <param name="accent">Информация об ударениях для исследуемого слова</param>
        public int putAccent(ref string wrd, int indx, ushort gram, byte ingram, ushort part, short actype, int accent) {
            short p_gram1, gram1;
            byte[] ac_arr = new byte[4];
            // Splits accent into four stress positions, lowest byte first. For example, 0x00000702
            // gives {2, 7, 0, 0}. A zero byte ends the list.
            ac_arr[0] = (byte)(accent);
            ac_arr[1] = (byte)(accent >> 8);
            ac_arr[2] = (byte)(accent >> 16);
            ac_arr[3] = (byte)(accent >> 24);


            short[] acc = new short[4];
            acc[0] = acc[1] = acc[2] = acc[3] = 0;

            ushort gram0;
            int j, p_r0;

            gram0 = gram;
            int nvocal;// число гласных
            byte i;
            int find_index;


            short[] index;

            nvocal = GetNVocal(wrd);

            // For part of speech P_D_S, the grammar code is remapped per dictionary language
            // before the table lookup. 1049 is the Windows locale ID for Russian. Codes not listed
            // in a switch pass through unchanged, and other languages are not remapped.
            if (part == TMorph.P_D_S) {
                switch (atype.RawStore.getLangID()) {
                    case 1049:// Русский
                        switch (gram0) {
                            case 14:
                                gram0 = 15;
                                break;
                            case 15:
                                gram0 = 18;
                                break;
                            case 16:
                                gram0 = 19;
                                break;
                            case 18:
                                gram0 = 28;
                                break;
                            case 19:
                                gram0 = 29;
                                break;
                            case 20:
                                gram0 = 30;
                                break;
                            case 21:
                                gram0 = 31;
                                break;
                            case 22:
                                gram0 = 32;
                                break;
                            case 23:
                                gram0 = 33;
                                break;
                            case 24:
                                gram0 = 34;
                                break;
                            case 25:
                                gram0 = 35;
                                break;
                            case 26:
                                gram0 = 36;
                                break;
                            case 27:
                                gram0 = 37;
                                break;
                            case 28:
                                gram0 = 38;
                                break;
                            case 29:
                                gram0 = 39;
                                break;
                            case 30:
                                gram0 = 41;
                                break;
                            case 31:
                                gram0 = 43;
                                break;
                        }
                        break;
                    case TMorph.CLang.ANSI_UKR:// Украинский
                        switch (gram0) {
                            case 5:
                                gram0 = 11;
                                break;
                            case 6:
                                gram0 = 12;
                                break;
                            case 7:
                                gram0 = 13;
                                break;
                            case 8:
                                gram0 = 14;
                                break;
                            case 9:
                                gram0 = 15;
                                break;
                            case 10:
                                gram0 = 16;
                                break;
                            case 11:
                                gram0 = 19;
                                break;
                            case 12:
                                gram0 = 20;
                                break;
                            case 13:
                                gram0 = 21;
                                break;
                            case 14:
                                gram0 = 22;
                                break;
                            case 15:
                                gram0 = 23;
                                break;
                            case 16:
                                gram0 = 24;
                                break;
                            case 17:
                                gram0 = 25;
                                break;
                            case 18:
                                gram0 = 26;
                                break;

                        }
                        break;
                }
            }
            if (nvocal > 1) {
                // A fixed accent uses the stored positions as they are, with no table lookup.
                if (actype == 0) { // индекс ударения типа 0 это фиксированное ударение. Если индекс=0 то ударение на 1 гласную
                    if (ac_arr[0] == 0) {
                        // With no stored position, stress goes just after the first vowel. "мама"
                        // gets the mark at index 2, giving "ма́ма".
                        wrd = wrd.Insert(GetVocal(wrd, 1) + 1, "́");//insert accent
                    }
                    else {
                        p_gram1 = 0;
                        for (i = 0; i < 4; i++) {
                            if (ac_arr[i] == 0) {
                                break;
                            }
                            // p_gram1 counts marks already inserted. For {2, 4} on "мама", the
                            // first mark goes at 2 and the second at 4 + 1 = 5. Positions beyond
                            // the word's length are skipped.
                            if (wrd.Length >= (ac_arr[i] + p_gram1)) {
                                wrd = wrd.Insert(ac_arr[i] + p_gram1, "́"); p_gram1++;
                            }
                        }
                    }
                    return 3;
                }

            }
            else {
                return 1; // Нечего ставить ударения
            }

            // Without stored positions the slot right after the first vowel becomes the base
            // position. GetVocal also returns 0 for a vowel at index 0, so the first letter is
            // checked before the word is taken to have no vowel.
            if (ac_arr[0] == 0) {  // если задано фиксированное ударение 
                byte pos = ((byte)GetVocal(wrd, 1));
                if (pos == 0 && InVocal(wrd[0]) < 0) {
                    return 2; // в слове нет
                }
                // Stored positions are insert points one past the vowel, so a first vowel at index
                // 1 becomes position 2.
                ac_arr[0] = (byte)(pos + 1); // index of vowel letter [0,1..]
                // Determine a minimal accent flexion
            }
            // The loop below leaves min_flex at the last position byte in the range 1 to 254. For
            // {3, 7, 0, 0} it ends at 7. It is used for slots whose stored position is zero.
            int min_flex = ac_arr[0];

            for (int j1 = 0; j1 < 4; j1++) {
                if (((ac_arr[j1] < 255) && (ac_arr[j1] > 0))) {
                    min_flex = ac_arr[j1];
                }
            }
            ArrayList[] ak = null;
            int[] ai = null;
            p_r0 = 1;
            if (actype != 0) {
                // searchParam returns the number of rows for this accent type and fills ak with
                // the rows and ai with their order. A count of zero or less ends with code 3,
                // leaving the word unchanged.
                p_r0 = atype.searchParam(actype, ref ak, ref ai);
                if (p_r0 <= 0) return 3;
            }
            index = acc;

            find_index = -1;
            // Scans from the end, so find_index is the last row in ai order whose grammar code
            // matches gram0.
            for (j = p_r0 - 1; j >= 0; j--) {
                if ((short)ak[ai[j]][1] == gram0) {
                    find_index = j;
                    break;
                }
            }
            if (find_index != -1) {
                p_gram1 = (short)ak[ai[find_index]][1];
                index[0] = (short)ak[ai[find_index]][2];
                index[1] = (short)ak[ai[find_index]][3];
                index[2] = (short)ak[ai[find_index]][4];
                index[3] = (short)ak[ai[find_index]][5];

                // Walks back at most ingram rows while the grammar code stays the same, so later
                // shifts overwrite earlier ones. With ingram 2 and three consecutive matching
                // rows, the shifts come from the first of the three. ingram is the number of
                // earlier flexions sharing this grammar code, as counted by pAccent and tAccent.
                for (i = 1; (i <= ingram) && ((find_index - i) >= 0); i++) {

                    gram1 = (short)ak[ai[find_index - i]][1];
                    if (p_gram1 != gram1) {
                        break;
                    }
                    index[0] = (short)ak[ai[find_index - i]][2];
                    index[1] = (short)ak[ai[find_index - i]][3];
                    index[2] = (short)ak[ai[find_index - i]][4];
                    index[3] = (short)ak[ai[find_index - i]][5];
                }
            }
            else {
                // Marks that no row matched, which sends control to the branch that inserts the
                // stored positions without shifts.
                p_gram1 = 32000;
            }

            if (p_gram1 != gram0) {
                p_r0 = 0; //index
                for (j = 0; j < 4; j++) {
                    if (ac_arr[j] == 0) {
                        break;
                    }
                    if (wrd.Length >= ac_arr[j] + p_r0) {
                        wrd = wrd.Insert(ac_arr[j] + p_r0, "́"); p_r0++;
                    }
                }
            }
            else {
                p_r0 = 0; //index
                for (j = 0; j < 4; j++) {
                    // A shift of 255 or more drops that slot entirely. Otherwise the shift is
                    // added to the slot's stored position, or to min_flex when that position is
                    // zero. p_r0 again counts marks already inserted.
                    if (index[j] < 255) {
                        if (ac_arr[j] != 0) {
                            if ((wrd.Length >= ac_arr[j] + index[j] + p_r0)) {
                                wrd = wrd.Insert(ac_arr[j] + index[j] + p_r0, "́"); p_r0++;
                            }
                        }
                        else {
                            if ((wrd.Length >= min_flex + index[j] + p_r0)) {
                                wrd = wrd.Insert(min_flex + index[j] + p_r0, "́"); p_r0++;
                            }
                        }
                    }
                }
            }
            return (1);
        }
        /// <summary>
        /// Accents every dictionary reading of str and writes one entry per reading into res. res
        /// must already hold at least as many usable entries as readings found. Returns the number
        /// of readings, or 0 when the word is not in the dictionary. The fixed buffer of 255 word
        /// forms limits how many readings one search can hold.
        /// </summary>
        public int pAccent(string str, t_word[] res) {
            int p_r0 = 0;
            WordForm[] wf = new WordForm[255];
            int j;
            for (j = 0; j < 255; j++) {
                wf[j] = new WordForm();
            }
            PartClassInfo akpcl = new PartClassInfo();


            PackedFlex flx = new PackedFlex();
            wbpar pp = new wbpar();

            // The search reads the word from the first buffer slot and fills the following slots
            // with the matches.
            this.mrph.WbHash.CopyChars(ref wf[0].WordChars, str);
            p_r0 = mrph.SearchWForm(wf);
            if (p_r0 > 0) {
                string wrd; int k;
                for (int i = 0; i < p_r0; i++) {
                    wrd = str;
                    pp.WordId = wf[i].WordId;
                    flx.flexnum = wf[i].flexnum;
                    // Fills pp with part of speech, accent type and packed positions, and fills
                    // flx with the grammar code of this flexion.
                    this.mrph.getOrderWForm(ref akpcl, pp, flx);

                    byte nbgram = 0;
                    short flind = (short)flx.flexnum;
                    // The grammar code is saved before the backward scan, which overwrites
                    // flx.GrammarCode.
                    ushort gram = flx.GrammarCode;
                    int uni_ind = pp.WordId;
                    byte part = pp.part;
                    short actype = pp.typeacc;
                    int accent = pp.Nominal;
                    // For part codes below 70, nbgram counts how many directly preceding flexion
                    // numbers have the same grammar code. If flexions 4 and 3 share the code of
                    // flexion 5 but flexion 2 does not, nbgram is 2. The scan stops at a different
                    // code, at a failed lookup, or below flexion 0.
                    if (pp.part < 70) {
                        flind--;
                        if (flind >= 0) {
                            flx.flexnum = (ushort)flind;
                            k = this.mrph.getOrderWForm(ref akpcl, pp, flx);
                            while ((gram == flx.GrammarCode) && k > 0) {
                                nbgram++; flind--;
                                if (flind < 0) {
                                    break;
                                }
                                flx.flexnum = (ushort)flind;
                                k = this.mrph.getOrderWForm(ref akpcl, pp, flx);
                            }
                        }
                        // The return code is not checked. res[i].Word receives whatever putAccent
                        // left in wrd.
                        putAccent(ref wrd, uni_ind, gram, nbgram, part, actype, accent);
                        res[i].Word = wrd;
                    }
                    else {
                        if (pp.part == TMorph.P_ABBR) {//Aббревиатура
                            putAccent(ref wrd, uni_ind, gram, nbgram, part, actype, accent);
                            res[i].Word = wrd;
                        }
                        else {
                            putAccent(ref wrd, uni_ind, gram, nbgram, part, actype, accent);
                            res[i].Word = wrd;
                        }
                    }
                    res[i].GrammarCode = gram; res[i].part = part; res[i].WordId = uni_ind;

                } /*forw*/


            }
            else {
                return 0;
            }

            return p_r0;
        }
        /// <summary>
        /// Same lookup and accenting as pAccent, but most readings are then transcribed. The result
        /// in res[i].Word is the transcription, not the accented spelling. Abbreviations are the
        /// exception and keep only the accented spelling. The return value matches pAccent.
        /// </summary>
        public int tAccent(string str, t_word[] res) {
            int p_r0 = 0;
            // Both parts of this array are reset on every reading so values from an earlier word
            // never leak into the next.
            sbyte[] transcr_flex = new sbyte[7];// 0-4 ограничения минимального ударения, 5-6 неправильное ударение

            int flexparam;
            int j;
            WordForm[] wf = new WordForm[255];
            for (j = 0; j < 255; j++) {
                wf[j] = new WordForm();
            }

            PartClassInfo akpcl = new PartClassInfo();

            System.Collections.ArrayList[] ak = null;
            System.Collections.ArrayList td = null;
            int[] ai = null;

            PackedFlex flx = new PackedFlex();
            wbpar pp = new wbpar();

            this.mrph.WbHash.CopyChars(ref wf[0].WordChars, str);
            p_r0 = mrph.SearchWForm(wf);
            if (p_r0 > 0) {

                for (int i = 0; i < p_r0; i++) {
                    string wrd;
                    wrd = str;
                    pp.WordId = wf[i].WordId;
                    flx.flexnum = wf[i].flexnum;
                    this.mrph.getOrderWForm(ref akpcl, pp, flx);

                    flexparam = 0;
                    transcr_flex[0] = transcr_flex[1] = transcr_flex[2] = transcr_flex[3] = transcr_flex[4] = 0;

                    if (acminor != null) {
                        // Only the first row found for the word id is used. Its columns 1 to 5 are
                        // copied without conversion.
                        flexparam = acminor.searchParam(pp.WordId, ref ak, ref ai);
                    }

                    if (flexparam > 0) {
                        td = ak[ai[0]];
                        transcr_flex[0] = (sbyte)td[1];
                        transcr_flex[1] = (sbyte)td[2];
                        transcr_flex[2] = (sbyte)td[3];
                        transcr_flex[3] = (sbyte)td[4];
                        transcr_flex[4] = (sbyte)td[5];
                    }
                    transcr_flex[5] = transcr_flex[6] = 0;
                    flexparam = 0;
                    if (tirreg != null) {
                        // Columns 1 and 2 of the first irregular-stress row fill slots 5 and 6.
                        flexparam = tirreg.searchParam(pp.WordId, ref ak, ref ai);
                    }
                    if (flexparam > 0) {
                        td = ak[ai[0]];
                        transcr_flex[5] = (sbyte)td[1];
                        transcr_flex[6] = (sbyte)td[2];
                    }
                    byte nbgram = 0;
                    short flind = (short)flx.flexnum;
                    ushort gram = flx.GrammarCode;
                    int uni_ind = pp.WordId;
                    byte part = pp.part;
                    short actype = pp.typeacc;
                    int accent = pp.Nominal;
                    if (pp.part < 70) {
                        flind--;
                        if (flind >= 0) {
                            flx.flexnum = (ushort)flind;
                            // flexparam is reused here as the result of the flexion lookup, so the
                            // table results above are no longer needed at this point.
                            flexparam = this.mrph.getOrderWForm(ref akpcl, pp, flx);
                            while ((gram == flx.GrammarCode) && flexparam > 0) {
                                nbgram++; flind--;
                                if (flind < 0) {
                                    break;
                                }
                                flx.flexnum = (ushort)flind;
                                flexparam = this.mrph.getOrderWForm(ref akpcl, pp, flx);
                            }
                        }
                        putAccent(ref wrd, uni_ind, gram, nbgram, part, actype, accent);
                        res[i].Word = wrd;
                        // Overwrites the accented word just stored with its transcription, using
                        // the accented wrd as input.
                        transcr.Transcribe(wrd, out res[i].Word, transcr_flex);
                    }
                    else {
                        // Abbreviations are accented but not transcribed.
                        if (pp.part == TMorph.P_ABBR) {//Aббревиатура
                            putAccent(ref wrd, uni_ind, gram, nbgram, part, actype, accent);
                            res[i].Word = wrd;
                        }
                        else {
                            putAccent(ref wrd, uni_ind, gram, nbgram, part, actype, accent);
                            res[i].Word = wrd;
                            transcr.Transcribe(wrd, out res[i].Word, transcr_flex);
                        }
                    }
                    res[i].GrammarCode = gram; res[i].part = part; res[i].WordId = uni_ind;
                } /*forw*/

                return p_r0;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Transcribes str directly with the per-word limits for word id uni, without a dictionary
        /// lookup or accent placement. Stress marks must therefore already be present in str.
        /// </summary>
        public string TranscrUni(string str, int uni) {
            int flexparam;
            sbyte[] transcr_flex = new sbyte[7];

            ArrayList[] ak = null;
            ArrayList td = null;
            int[] ai = null;
            string tstr;

            flexparam = 0;
            transcr_flex[0] = transcr_flex[1] = transcr_flex[2] = transcr_flex[3] = transcr_flex[4] = 0;

            if (acminor != null) {
                flexparam = acminor.searchParam(uni, ref ak, ref ai);
            }

            if (flexparam > 0) {
                td = ak[ai[0]];

                // A stored value of 127 in the minimal-accent row becomes 0, so that slot adds no
                // limit. Other values are copied as they are.
                for (int k = 0; k < 5; k++) {
                    if (((sbyte)td[k + 1]) != 127)
                        transcr_flex[k] = (sbyte)td[k + 1];
                    else
                        transcr_flex[k] = 0;
                }
            }
            transcr_flex[5] = transcr_flex[6] = 0;
            flexparam = 0;
            if (tirreg != null) {
                flexparam = tirreg.searchParam(uni, ref ak, ref ai);
            }

            if (flexparam > 0) {
                td = ak[ai[0]];
                transcr_flex[5] = (sbyte)td[1];
                transcr_flex[6] = (sbyte)td[2];
            }

            // The result depends on both tables. When a table is absent or has no row for uni, its
            // slots stay zero.
            transcr.Transcribe(str, out tstr, transcr_flex);
            return tstr;
        }

    }
}
