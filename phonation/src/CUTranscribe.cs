/*
 * Turns a stressed Cyrillic word or short phrase into a transcription string inside one long
 * method. The input is lowercased, clitics are glued to a neighbouring word, and a word carrying
 * two stress marks is split into two variants joined by " і ". The text is then padded with '#' so
 * a per-letter switch can look a few characters back and ahead; that switch emits letters plus
 * markers ($, `, ^у, bracketed groups). Ordered string rewrites then adjust consonant clusters,
 * add " і " variants for роз-/без- forms, and turn the bracketed and caret markers and each
 * vowel-plus-accent pair into single characters. An optional sbyte array then rewrites vowels at
 * given positions in each variant, and the result is returned through the out parameter.
 */
using System;
using System.Collections.Generic;

namespace phonation
{
    /// <summary>
    /// Holds no state; all the work happens inside Transcribe, so one instance can serve any number
    /// of calls.
    /// </summary>
    public class CUTranscribe
    {
        // Конструктор
        public CUTranscribe()
        {
        }

        // Да транскрибиране на подадена дума:
        //  - подадени са думата, указател за извеждане на транскрибиранията и
        //    малко параметри-макроси
        //  - като резултат се извежда готова транскрипция в указателя
        public void Transcribe(string instr, out string outstr, sbyte[] maccs)
        {
            // ALet and QLet are aligned alphabets: the capital at index n of ALet is lowered to
            // the letter at the same index of QLet, so both strings must keep the same order and
            // length.
            const string ALet = "АБВГҐДЕЄЖЗИІЇЙКЛМНОПРСТУФХЦЧШЩЬЮЯ";
            const string QLet = "абвгґдеєжзиіїйклмнопрстуфхцчшщьюя";
            // VForms is the vowel set behind every "after a vowel" or "next is a vowel" test
            // below; VBiForms is the subset that makes the prepositions з and через take an
            // apostrophe instead of a plain join.
            const string VForms = "аеєиіїоуюя";
            const string VBiForms = "єїюя";
            // After a ConFPal consonant, і, я, ю and є get the '$' marker rather than '`'; a
            // ConBPal consonant right after роз- or без- triggers an extra variant with the prefix
            // rewritten.
            const string ConFPal = "бвгжкмпрфхчш";
            const string ConBPal = "кптфхчш";
            string outs; // крайния резултат
            string argins; // локални копия на входните параметри
            char test;
            string str1;
            // Set to 5 when the text contains "/у " or "/в "; the macro step uses it as the base
            // shift for its offsets.
            int apcorr = 0; // корекция на координати в заг. апарата
            // Set when the input begins with "при "; the space removed there is put back after the
            // first three output characters.
            bool priflag = false; // флаг за при
            sbyte[] macc1 = new sbyte[3]; // макроси за дума 1
            sbyte[] macc2 = new sbyte[3]; // макроси за дума 2
            sbyte[] maccx = new sbyte[2]; // макроси за /с
            // When given, maccs must hold at least seven entries: three offsets for the first
            // variant, two for the second and two removal offsets; a shorter array throws
            // IndexOutOfRangeException here.
            if (maccs != null)
            {
                macc1[0] = maccs[0];
                macc1[1] = maccs[1];
                macc1[2] = maccs[2];
                macc2[0] = maccs[3];
                macc2[1] = maccs[4];
                // The second variant takes only two offsets; its third slot stays zero so the
                // macro loop skips it.
                macc2[2] = 0;
                maccx[0] = maccs[5];
                maccx[1] = maccs[6];
            }
            outs = "";
            int i = 0;
            // Gets 2 when the input begins with "по ", and later puts a space back after the first
            // two output characters.
            int apshift = 0;
            int znak = 0;
            argins = instr;
            // 1. ZAMENQM VSICHKI GLAVNI BUKVI S MALKI
            for (i = 0; i < argins.Length; i++)
            {
                // Example: 'Ж' sits at index 8 of ALet, so it is replaced by QLet[8], 'ж'. Letters
                // outside ALet, the accent, spaces and punctuation pass unchanged, and the length
                // never changes.
                int t = ALet.IndexOf(argins[i]);
                if (t >= 0)
                {
                    argins = argins.Remove(i, 1);
                    argins = argins.Insert(i, QLet.Substring(t, 1));
                }
            }
            // 2. ZAMESTVANE SHCHE
            if (argins.IndexOf("/у ") != -1) // "у "
            {
                // This reads the character three places after "/у "; the space added to the copy
                // read here stands for the end of the input.
                test = (argins + " ")[argins.IndexOf("/у ") + 3];
                apcorr = 5;
                // Before а, е, и, і, о or у the group becomes "/^у"; before any other character,
                // є, ї, ю and я included, it becomes "/у". Either way the space is dropped here
                // and restored near the end.
                if (QLet.IndexOf(test) != -1 // глупаво е може да е "а, у"
                 && VForms.IndexOf(test) != -1 // но не целите форми
                 && test != 'є' && test != 'ї' && test != 'ю' && test != 'я')
                    argins = argins.Replace("/у ", "/^у"); // ^у
                else
                    argins = argins.Replace("/у ", "/у");
            }
            if (argins.IndexOf("/в ") != -1) // "в "
            {
                apcorr = 5;
                test = (argins + " ")[argins.IndexOf("/в ") + 3];
                // For "/в " the space is dropped unless the next letter is є, ї, ю or я; in that
                // case the text is left unchanged.
                if (QLet.IndexOf(test) != -1 // глупаво е може да е "а, в"
                 && VForms.IndexOf(test) != -1) // но не целите форми
                {
                    if (test != 'є' && test != 'ї' && test != 'ю' && test != 'я')
                        argins = argins.Replace("/в ", "/в");
                }
                else
                    argins = argins.Replace("/в ", "/в");
            }
            // Index 2 is the hyphen, so "по-у..." becomes "поу...".
            if (argins.StartsWith("по-у")) argins = argins.Remove(2, 1); // по-у > поу
            // Prepositions and particles inside the text lose their trailing space so they are
            // transcribed as one unit with the next word; String.Replace changes every occurrence,
            // not just the first.
            if (argins.IndexOf(" а ") != -1) argins = argins.Replace(" а ", " а");
            if (argins.IndexOf(" в ") != -1) argins = argins.Replace(" в ", " в");
            if (argins.IndexOf(" до ") != -1) argins = argins.Replace(" до ", " до");
            if (argins.IndexOf(" з ") != -1) // "з " -- главоломка
            {
                // Reads the letter right after " з "; if it is є, ї, ю or я, an apostrophe takes
                // the space's place, which later makes я, ю and є start with й. Only the first
                // occurrence decides the form used for all of them.
                if (VBiForms.IndexOf((argins + " ")[argins.IndexOf(" з ") + 3]) != -1)
                    argins = argins.Replace(" з ", " з'");
                else
                    argins = argins.Replace(" з ", " з");
            }
            if (argins.IndexOf(" за ") != -1) argins = argins.Replace(" за ", " за");
            if (argins.IndexOf(" з-за ") != -1) argins = argins.Replace(" з-за ", " з-за");
            if (argins.IndexOf(" на ") != -1) argins = argins.Replace(" на ", " на");
            if (argins.IndexOf(" не ") != -1) argins = argins.Replace(" не ", " не");
            if (argins.IndexOf(" по ") != -1) argins = argins.Replace(" по ", " по");
            if (argins.IndexOf(" при ") != -1) argins = argins.Replace(" при ", " при");
            if (argins.IndexOf(" про ") != -1) argins = argins.Replace(" про ", " про");
            if (argins.IndexOf(" через ") != -1) // "через " -- главоломка
            {
                // Same rule for через; +7 is the first character after " через ".
                if (VBiForms.IndexOf((argins + " ")[argins.IndexOf(" через ") + 7]) != -1)
                    argins = argins.Replace(" через ", " через'");
                else
                    argins = argins.Replace(" через ", " через");
            }
            if (argins.IndexOf(" як ") != -1) argins = argins.Replace(" як ", " як");
            // The same joins for text that starts with the clitic, done with Remove at the
            // clitic's length because there is no leading space to match.
            if (argins.StartsWith("а ")) argins = argins.Remove(1, 1); // "а " > "а"
            if (argins.StartsWith("в ")) argins = argins.Remove(1, 1); // "в " > "в"
            if (argins.StartsWith("до ")) argins = argins.Remove(2, 1); // "до " > "до"
            if (argins.StartsWith("з ")) // з -- главоломка, ес такъв
            {
                // An input of exactly "з " has nothing after the space: it reads as a space.
                if (VBiForms.IndexOf((argins + " ")[2]) != -1)
                {
                    argins = argins.Remove(1, 1); // "з " > "з'"
                    argins = argins.Insert(1, "'");
                }
                else argins = argins.Remove(1, 1); // "з " > "з"
            }
            if (argins.StartsWith("за ")) argins = argins.Remove(2, 1); // "за " > "за"
            if (argins.StartsWith("з-за ")) argins = argins.Remove(4, 1); // "з-за " > "з-за"
            if (argins.StartsWith("на ")) argins = argins.Remove(2, 1); // "на " > "на"
            if (argins.StartsWith("не ")) argins = argins.Remove(2, 1); // "не " > "не"
            // apshift and priflag remember that по or при was joined, so the space can be restored
            // after transcription.
            if (argins.StartsWith("по ")) { argins = argins.Remove(2, 1); apshift = 2; } // "по " > "по"
            if (argins.StartsWith("при ")) { argins = argins.Remove(3, 1); priflag = true; } // "при " > "при"
            if (argins.StartsWith("про ")) argins = argins.Remove(3, 1); // "про " > "про"
            if (argins.StartsWith("через ")) // через -- главоломка
            {
                if (VBiForms.IndexOf((argins + " ")[6]) != -1)
                {
                    argins = argins.Remove(5, 1); // "через " > "через'"
                    argins = argins.Insert(5, "'");
                }
                else argins = argins.Remove(5, 1); // "через " > "через"
            }
            if (argins.StartsWith("як ")) argins = argins.Remove(2, 1); // "як " > "як"
            // б, би and що attach to the preceding word instead: the space in front of them is
            // removed.
            if (argins.IndexOf(" б ") != -1) argins = argins.Replace(" б ", "б "); // " б " > "б "
            if (argins.IndexOf(" би ") != -1) argins = argins.Replace(" би ", "би "); // " би " > "би "
            // A comma before що keeps it separate; commas are deleted right after these tests, so
            // past that point they affect nothing.
            if (argins.IndexOf(" що ") != -1 && argins.IndexOf(", що ") == -1) argins = argins.Replace(" що ", "що "); // " що " > "що "
            if (argins.EndsWith(" б")) argins = argins.Remove(argins.Length - 2, 1); // " б" > "б"
            if (argins.EndsWith(" би")) argins = argins.Remove(argins.Length - 3, 1); // " би" > "би"
            if (argins.EndsWith(" що") && argins.EndsWith(", що") == false)
                argins = argins.Remove(argins.Length - 3, 1); // " що" > "що"
            argins = argins.Replace(",", "");
            // 3. NEUDARENI DUMI
            string Copyargins = argins;
            if (Copyargins.IndexOf('-') != -1) // dva dumaa razdeleni s chertichka
            {
                int j, L1, L2;
                j = 0;
                do
                {
                    // Each pass looks at the accents after position j (0, then each hyphen) and at
                    // the next hyphen; a split needs two accents before that hyphen, so accents
                    // after the last hyphen never split. Example: accents at 2 and 5 and a hyphen
                    // at 7 give L1=2, L2=5, j=7, and the split happens.
                    L1 = Copyargins.IndexOf('́', j);
                    if (L1 > 0)
                    {
                        L2 = Copyargins.IndexOf('́', L1 + 1);
                        j = Copyargins.IndexOf('-', j + 1);
                    }
                    else
                    {
                        L2 = -1;
                        j = -1;
                    }
                    if (L2 < j && L2 > 0)
                    {
                        Copyargins = Copyargins.Remove(L2, 1);
                        argins = argins.Remove(L1, 1);
                        // The variant with the second accent removed comes first, then " і ", then
                        // the one with the first accent removed.
                        Copyargins += " і ";
                        Copyargins += argins;
                        argins = Copyargins;
                        break;
                    }
                } while (j > 0);
            }
            else // edna duma
            {
                // The last accent is removed from the copy; if an accent still remains and the
                // text has no space, the word had two. Example: "за́мо́к" gives "за́мок і замо́к".
                // A single-accent copy is simply discarded below.
                if (Copyargins.LastIndexOf('́') != -1) // nachalni / zavurshva s udarenie
                    Copyargins = Copyargins.Remove(Copyargins.LastIndexOf('́'), 1);
                if (Copyargins.IndexOf('́') != -1 && argins.IndexOf(' ') == -1) // ima zveno
                {
                    argins = argins.Remove(argins.IndexOf('́'), 1);
                    Copyargins += " і ";
                    Copyargins += argins;
                    argins = Copyargins;
                }
            }
            // 4. GRANICHNI SIMVOLI
            Copyargins = "##";
            Copyargins += argins;
            Copyargins += "####";
            argins = Copyargins;

            // argins becomes the accent-free twin of Copyargins: znak walks Copyargins, i walks
            // argins, and i is held back on each accent so both point at the same letter.
            argins = argins.Replace("́", "");
            i = 0;
            znak = 0;
            // The padding '#' is visited too and copied by the default case.
            while (znak < Copyargins.Length)
            {
                char c = Copyargins[znak];
                switch (c)
                {
                    // The accent is copied through; i-- cancels the i++ at the bottom because
                    // argins has no accent at this spot.
                    case '́':
                         outs += Copyargins[znak]; i--;
                        break;
                    case 'в':
                        // в stays в after a space or hyphen, before a vowel or apostrophe, or
                        // before a hyphen followed by a vowel; otherwise it is written ^у.
                        // Example: in "вовк" the first в is followed by о and stays, the second is
                        // followed by к and becomes ^у.
                        if (argins[i - 1] == ' ' || VForms.IndexOf(argins[i + 1]) != -1
                            || argins[i + 1] == '\'' || argins[i - 1] == '-' || (argins[i + 1] == '-' && VForms.IndexOf(argins[i + 2]) != -1))
                        outs += 'в';
                        else outs += "^у";
                        break;
                    case 'г':
                    //кг
                        if (argins[i - 1] == 1082) // 1082 = 'к'
                        {
                            outs = outs.Remove(outs.Length - 1, 1); // изтрива крайната к
                            outs += "{г}г";
                        }
                        else outs += 'г';
                        break;
                    case 'е':
                        // An е with no accent right after it, in text that has an accent
                        // somewhere, gets the "{и}" marker; in text with no accent at all it stays
                        // plain. 769 is the code of the combining acute accent.
                        if (Copyargins[znak + 1] != 769 && Copyargins.IndexOf('́') != -1)
                            outs += "е{и}";
                        else outs += 'е';
                        break;
                    case 'ж':
                    //дж
                        if (argins[i - 1] == 1076) // 1076 = 'д'
                        {
                            outs = outs.Remove(outs.Length - 1, 1); // изтрива крайната
                            outs += "{дж}";
                        }
                        else if (argins[i - 1] == 1082) // 1082 = 'к'
                        {
                            outs = outs.Remove(outs.Length - 1, 1); // изтрива крайната
                            outs += "{г}ж";
                        }
                        else outs += 'ж';
                        break;
                    case 'и':
                        // Same test as for е, with the "{е}" marker.
                        if (Copyargins[znak + 1] != 769 && Copyargins.IndexOf('́') != -1)
                            outs += "и{е}";
                        else outs += 'и';
                        break;
                    case 'і':
                        // і stays plain as the first letter, after a space or after a vowel; after
                        // a ConFPal consonant it gets '$', after any other character '`'.
                        if (i == 2 || argins[i - 1] == ' ' || VForms.IndexOf(argins[i - 1]) != -1)
                            outs += 'і'; // без промени
                        else if (ConFPal.IndexOf(argins[i - 1]) != -1)
                            outs += "$і";
                        else
                            outs += "`і";
                        break;
                    case 'ї':
                        outs += "йі";
                        break;
                    case 'о': // o
                        // о gets "{у}" when у, і or ю (1091, 1110, 1102) carrying an accent
                        // follows one or two letters later. Example: in "кожу́х" о is followed by
                        // ж, у and the accent, so Copyargins[znak+3] is 769 and о becomes "о{у}".
                        if
                        (
                            ((Copyargins[znak + 3] == 769
                            && (Copyargins[znak + 2] == 1091 || Copyargins[znak + 2] == 1110
                            || Copyargins[znak + 2] == 1102))
                            ||
                            (Copyargins[znak + 4] == 769
                            && (Copyargins[znak + 3] == 1091 || Copyargins[znak + 3] == 1110
                            || Copyargins[znak + 3] == 1102)))
                        )
                            outs += "о{у}";
                        else outs += 'о';
                        break;
                // *С*
                    case 'с':
                        // After "ст" the two characters already written are removed and "с" plus
                        // ':' is written, with ':' left out before ь; after a lone т, that т is
                        // replaced by ц and the с itself adds nothing, so "тс" gives "ц".
                        if (argins[i - 1] == 1090 && argins[i - 2] == 1089) // 1090 = 'т'; 1089 = 'с'
                        {
                            outs = outs.Remove(outs.Length - 2, 2); // изтрива крайните тс
                            outs += 'с'; // 1089 = 'с'
                            if (argins[i + 1] != 1100) outs += ':'; // 1100 = ь
                        }
                        else if (argins[i - 1] == 1090) // 1090 = 'т'
                        {
                            outs = outs.Remove(outs.Length - 1, 1); // изтрива крайната т
                            outs += 'ц'; // 1094 = 'ц'
                        }
                        else outs += 'с';
                        break;
                    case 'т': // t
                        outs += 'т';
                        break;
                    case 'у':
                        // на границата на думата
                        if (argins[i + 1] == ' ' || argins[i + 1] == '-' || argins[i + 1] == '#'
                            || argins[i - 2] == '#' || argins[i - 2] == ' ')
                        {
                            if (Copyargins[znak + 1] != 769 && VForms.IndexOf(argins[i - 1]) != -1 && argins[i - 1] != 1110)
                            {
                                outs += "^у";
                                break;
                            }
                        }
                        // неударено след гласна
                        if (Copyargins[znak + 1] != 769 && VForms.IndexOf(argins[i - 1]) != -1 && argins[i - 1] != 1110)
                        {
                            bool tf = true;
                            int j = i;
                            while (argins[j] != ' ' && argins[j] != '#' && argins[j] != '-')
                            {
                                j++;
                                if (VForms.IndexOf(argins[j]) != -1)
                                {
                                    tf = false;
                                    break;
                                }
                            }
                            if (!tf || Copyargins[znak - 1] == 769) outs += "^у";
                            else outs += "у";
                        }
                        else outs += "у";
                        break;
                    // Apostrophes and hyphens produce no output; they only steer the neighbouring
                    // letters.
                    case '\'':
                    case '-':
                        break;
                    case 'я':
                      // я, ю and є start with й as the first letter or after a space, apostrophe,
                      // hyphen or vowel; after a ConFPal consonant they take '$', after any other
                      // consonant '`'.
                      if(i==2 || argins[i-1]==' ' || argins[i-1]=='\'' || argins[i-1]=='-'
					  || VForms.IndexOf(argins[i-1])!=-1)
                        outs += "йа";
                      else if(ConFPal.IndexOf(argins[i-1])!=-1) outs += "$а";
                      else outs += "`а";
                      break;
                    case 'ю':
                      if(i==2 || argins[i-1]==' ' || argins[i-1]=='\'' || argins[i-1]=='-'
					  || VForms.IndexOf(argins[i-1])!=-1)
                        outs += "йу";
                      else if(ConFPal.IndexOf(argins[i-1])!=-1) outs += "$у";
                      else outs += "`у";
                      break;
                    case 'є':
                      if(i==2 || argins[i-1]==' ' || argins[i-1]=='\'' || argins[i-1]=='-'
					  || VForms.IndexOf(argins[i-1])!=-1)
					  {
                        // After such a boundary є gets "{і}" when the letter two ahead is ь, і or
                        // й (1100, 1110, 1081) or the next letter is a vowel, and "{и}" otherwise,
                        // whatever the stress; a later rewrite drops the marker when the accent
                        // follows.
                        if(argins[i+2]==1100 || argins[i+2]==1110 || argins[i+2]==1081
						|| VForms.IndexOf(argins[i+1])!=-1) outs += "йе{і}";
						else outs += "йе{и}";
					  }
                      else if(ConFPal.IndexOf(argins[i-1])!=-1)
					  {
                        // After a consonant the "{і}" marker goes only on an unstressed є in
                        // accented text, as with е.
                        if(Copyargins[znak+1]!=769 && Copyargins.IndexOf('́')!=-1)
						  outs += "$е{і}";
                        else outs += "$е";
					  }
                      else
					  {
                        if(Copyargins[znak+1]!=769 && Copyargins.IndexOf('́')!=-1)
						  outs += "`е{і}";
                        else outs += "`е";
					  }
                      break;
                    case 'щ':
                      outs += "шч";
                      break;
                    case 'ґ':
                      outs += "{г}";
                      break;
                    case 'ь':
                      outs += "`";
                      break;
                    // These letters and every other character, spaces and '#' included, are copied
                    // unchanged.
                    case 'ъ': case 'ы': case 'э': case 'ѕ':
                    default:
                      outs += Copyargins[znak];
                      break;
                } // switch(c)
                // Two equal non-vowel characters in a row are merged into one followed by ':', so
                // "нн" becomes "н:"; '#' is excluded so the padding stays intact. The test runs
                // after every step, on markers as well as letters.
                if(outs.Length>1 && outs[outs.Length-1]!='#'
					&& VForms.IndexOf(outs[outs.Length-1])==-1 // +ь
					&& outs[outs.Length-1] == outs[outs.Length-2])
				{
					outs = outs.Remove(outs.Length-1, 1);
					outs+=":";
				}
                 i++;
                 znak++;
            } // while(znak < Copyargins.Length)
            while(outs.Length > 0 && outs[0]=='#') outs = outs.Remove(0, 1);
            while(outs.Length > 0 && outs[outs.Length-1]=='#') outs = outs.Remove(outs.Length-1, 1);
            // ':' from a merged pair is moved behind a following softness marker, so "н:`" becomes
            // "н`:".
            outs = outs.Replace(":`", "`:");
            outs = outs.Replace(":$", "$:");
            // Ordered context rewrites on the marked string; each Replace sees the result of the
            // ones before it. Softness marks spread to the consonant before (ст` becomes с`т`) and
            // several clusters merge into one consonant followed by ':'.
            outs = outs.Replace("нц`к", "н`с`к");
            outs = outs.Replace("нц`", "н`ц`");
            outs = outs.Replace("ст`", "с`т`");
            outs = outs.Replace("зд`", "з`д`");
            outs = outs.Replace("св$а", "с`в$а");
            outs = outs.Replace("цв$а", "ц`в$а");
            outs = outs.Replace("цв$о", "ц`в$о");
            outs = outs.Replace("св$о", "с`в$о");
            outs = outs.Replace("зж", "ж:");
            outs = outs.Replace("жс`", "з`с`");
            outs = outs.Replace("шс`", "с`:");
            outs = outs.Replace("шц`", "с`ц`");
            // дз and цз collapse into the "{dz}" group, and тз into "{dz}з"; the group is later
            // mapped to one character.
            outs = outs.Replace("дз", "{dz}");
            outs = outs.Replace("цз", "{dz}");
            outs = outs.Replace("тз", "{dz}з");
            outs = outs.Replace("зц", "сц");
            outs = outs.Replace("чж", "{дж}");
            outs = outs.Replace("дн`", "д{`}н`");
            outs = outs.Replace("тн`", "т{`}н`");
            outs = outs.Replace("зн`", "з{`}н`");
            outs = outs.Replace("сн`", "с{`}н`");
            outs = outs.Replace("дц`", "{dz}`ц`");
            outs = outs.Replace("тц`", "ц`:");
            outs = outs.Replace("тч", "ч:");
            // с, к and т before б or д are replaced: сб becomes зб, кб becomes ґб, кд becomes ґд,
            // тб becomes дб.
            outs = outs.Replace("сб", "зб");
            outs = outs.Replace("с`б", "з`б");
            outs = outs.Replace("кб", "ґб");
            outs = outs.Replace("кд", "ґд");
            outs = outs.Replace("т`с`", "ц`:");
            outs = outs.Replace("тб", "дб");
            // Order matters here: "стб" is first turned into "сдб" by the "тб" rule and is turned
            // back into "стб" on this line.
            outs = outs.Replace("сдб", "стб");
            outs = outs.Replace("т`б", "д`б");
            outs = outs.Replace("тж", "дж");
            outs = outs.Replace("тш", "ч:");
            outs = outs.Replace("дш", "{дж}ш");
            outs = outs.Replace("дс`", "{dz}`");
            outs = outs.Replace("зс", "с:");
            // The "p" and "g" written here are mapped at the marker step to the same characters as
            // "{dz}" and "{дж}".
            outs = outs.Replace("дс", "pс");
            outs = outs.Replace("дч", "gч");
            outs = outs.Replace("кз", "{г}з");
            outs = outs.Replace("ксг", "{г}зг");
            // Two softness marks in a row become '`' followed by й.
            outs = outs.Replace("``", "`й");
            // An е that still carries a marker but is followed by the accent loses the marker.
            outs = outs.Replace("е{і}́", "е́");
            outs = outs.Replace("е{и}́", "е́");

            outs = outs.Replace("ре{и}нтг", "ре{и}нг");

         // роз-
            int prefpos = outs.IndexOf("роз");
            if (prefpos == 0 || (prefpos > 0 && outs[prefpos-1] == ' '))
            {
              // The length check keeps outs[prefpos+3] in range when "роз" ends the text.
              if (outs.Length > prefpos + 3 && ConBPal.IndexOf(outs[prefpos+3]) != -1)
              {
                if(outs.IndexOf("розш") != -1)
                {
                    outs = outs.Replace("розш", "рожш");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("рожш", "рош:");
                    outs += " і ";
                    outs += Copyargins;
                }
                else if(outs.IndexOf("розч") != -1)
                {
                    outs = outs.Replace("розч", "рожч");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("рожч", "рошч");
                    outs += " і ";
                    outs += Copyargins;
                }
                else
                {
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("роз", "рос");
                    outs += " і ";
                    outs += Copyargins;
                }
              }
            }
            // Same rule for the stressed prefix; the accent makes it four characters long, so the
            // next letter is at prefpos+4.
            prefpos = outs.IndexOf("ро́з");
            if (prefpos == 0 || (prefpos > 0 && outs[prefpos-1] == ' '))
            {
              if (outs.Length > prefpos + 4 && ConBPal.IndexOf(outs[prefpos+4]) != -1)
              {
                if(outs.IndexOf("ро́зш") != -1)
                {
                    outs = outs.Replace("ро́зш", "ро́жш");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("ро́жш", "ро́ш:");
                    outs += " і ";
                    outs += Copyargins;
                }
                else if(outs.IndexOf("ро́зч") != -1)
                {
                    outs = outs.Replace("ро́зч", "ро́жч");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("ро́жч", "ро́шч");
                    outs += " і ";
                    outs += Copyargins;
                }
                else
                {
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("ро́з", "ро́с");
                    outs += " і ";
                    outs += Copyargins;
                }
              }
            }
            // Same rule for the "о{у}" form, which is six characters long.
            prefpos = outs.IndexOf("ро{у}з");
            if (prefpos == 0 || (prefpos > 0 && outs[prefpos-1] == ' '))
            {
              if (outs.Length > prefpos + 6 && ConBPal.IndexOf(outs[prefpos+6]) != -1)
              {
                if(outs.IndexOf("ро{у}зш") != -1)
                {
                    outs = outs.Replace("ро{у}зш", "ро{у}жш");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("ро{у}жш", "ро{у}ш:");
                    outs += " і ";
                    outs += Copyargins;
                }
                else if(outs.IndexOf("ро{у}зч") != -1)
                {
                    outs = outs.Replace("ро{у}зч", "ро{у}жч");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("ро{у}жч", "ро{у}шч");
                    outs += " і ";
                    outs += Copyargins;
                }
                else
                {
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("ро{у}з", "ро{у}с");
                    outs += " і ";
                    outs += Copyargins;
                }
              }
            }
         // без-
            prefpos = outs.IndexOf("без");
            if (prefpos == 0 || (prefpos > 0 && outs[prefpos-1] == ' '))
            {
              if (outs.Length > prefpos + 3 && ConBPal.IndexOf(outs[prefpos+3]) != -1)
              {
                if(outs.IndexOf("безш") != -1)
                {
                    outs = outs.Replace("безш", "бежш");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("бежш", "беш:");
                    outs += " і ";
                    outs += Copyargins;
                }
                else if(outs.IndexOf("безч") != -1)
                {
                    outs = outs.Replace("безч", "бежч");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("бежч", "бешч");
                    outs += " і ";
                    outs += Copyargins;
                }
                else
                {
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("без", "бес");
                    outs += " і ";
                    outs += Copyargins;
                }
              }
            }
         // бе́з- [бе{и}з-]
            prefpos = outs.IndexOf("бе{и}з");
            if (prefpos == 0 || (prefpos > 0 && outs[prefpos-1] == ' '))
            {
              if (outs.Length > prefpos + 6 && ConBPal.IndexOf(outs[prefpos+6]) != -1)
              {
                if(outs.IndexOf("бе{и}зш") != -1)
                {
                    outs = outs.Replace("бе{и}зш", "бе{и}жш");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("бе{и}жш", "бе{и}ш:");
                    outs += " і ";
                    outs += Copyargins;
                }
                else if(outs.IndexOf("бе{и}зч") != -1)
                {
                    outs = outs.Replace("бе{и}зч", "бе{и}жч");
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("бе{и}жч", "бе{и}шч");
                    outs += " і ";
                    outs += Copyargins;
                }
                else
                {
                    Copyargins = outs;
                    Copyargins = Copyargins.Replace("бе{и}з", "бе{и}с");
                    outs += " і ";
                    outs += Copyargins;
                }
              }
            }

            // з before ш or ч is rewritten only now, after the prefix blocks; doing "зш" to "ш:"
            // earlier would have removed the "роз" and "без" those blocks search for.
            outs = outs.Replace("зшч", "жшч");
            outs = outs.Replace("зш", "ш:");
            outs = outs.Replace("зч", "жч");

            // Puts back the space dropped after "/у", "/^у" and "/в" in step 2, unless one is
            // already there.
            if (outs.IndexOf("/у") != -1 && outs.IndexOf("/у ") == -1) outs = outs.Replace("/у", "/у ");
            if (outs.IndexOf("/^у") != -1 && outs.IndexOf("/^у ") == -1) outs = outs.Replace("/^у", "/^у ");
            if (outs.IndexOf("/в") != -1 && outs.IndexOf("/в ") == -1) outs = outs.Replace("/в", "/в ");
            // One-character replacements for the markers and for vowel-plus-accent pairs; strе
            // starts as one character followed by the accent.
            string strе = " ́", strС = "Ұ", strс = "ұ", strО = "Ҵ", strО_ = "ў", strС_й = "Ҷ", strС_й2 = "ҹ", strг = "ґ", strД = "Ҳ", strД_ = "ҳ";
            string strг_ = "ғ", strХ = "Ҕ", strХ_ = "ҕ", strЖ = "Җ", strЖ_ = "җ", strЗ = "Ҙ", strЗ_ = "ҙ", strК = "Қ", strК_ = "қ", strК_г = "Ҝ", strФ = "ҵ";
            string strА = "ҝ", strКв = "Ҟ", strБ = "Ҡ", strВ   = "ҡ", strУ = "ң", strУ_ = "Ҥ", strЕ_ = "Ҹ", strЪ = "ҷ";

            // '$' becomes "‛", and each bracketed group and "^у" becomes one character from the
            // table above; '`' is left as it is.
            outs = outs.Replace("$", "‛");
            outs = outs.Replace("е{и}", strС);
            outs = outs.Replace("е{і}", strс);
            outs = outs.Replace("и{е}", strО);
            outs = outs.Replace("^у", strО_);
            outs = outs.Replace("о{у}", strС_й);
            outs = outs.Replace("{г}", strг);
            outs = outs.Replace("{дж}", strД);
            outs = outs.Replace("{dz}", strД_);
            outs = outs.Replace("p", strД_);
            outs = outs.Replace("g", strД);
            outs = outs.Replace("{`}", strЪ);
            // Each line swaps the first character of strе for the next vowel, so the pairs а́, е́,
            // є́ through я́ are replaced in turn; the accent never equals a vowel, so only the
            // first character changes.
            strе = strе.Replace(strе[0], 'а'); outs = outs.Replace(strе, strг_);
            strе = strе.Replace(strе[0], 'е'); outs = outs.Replace(strе, strХ);
            strе = strе.Replace(strе[0], 'є'); outs = outs.Replace(strе, strХ_);
            strе = strе.Replace(strе[0], 'и'); outs = outs.Replace(strе, strЖ);
            strе = strе.Replace(strе[0], 'і'); outs = outs.Replace(strе, strЖ_);
            strе = strе.Replace(strе[0], 'ї'); outs = outs.Replace(strе, strЗ);
            strе = strе.Replace(strе[0], 'о'); outs = outs.Replace(strе, strЗ_);
            strе = strе.Replace(strе[0], 'у'); outs = outs.Replace(strе, strК);
            strе = strе.Replace(strе[0], 'ю'); outs = outs.Replace(strе, strК_);
            strе = strе.Replace(strе[0], 'я'); outs = outs.Replace(strе, strК_г);
            // A space is inserted after the first three output characters, where the joined "при"
            // stood.
            if (priflag)
            {
                str1 = " ";
                str1 += outs.Remove(0, 3);
                outs = outs.Substring(0, 3) + str1;
            }
            // An output that starts with the single character for stressed і gets a second variant
            // in which every such character is replaced by strФ.
            if (outs.Length > 0 && outs[0] == strЖ_[0])
            {
                str1 = outs;
                str1 = str1.Replace(strЖ_, strФ);
                outs += " і ";
                outs += str1;
            }
            // Restores the space after the joined "по", i.e. after the first two output
            // characters.
            if (apshift != 0)
            {
                str1 = outs.Remove(0, apshift);
                outs = outs.Substring(0, apshift);
                outs += " ";
                outs += str1;
            }

            // ТРАНСКРИПЦИЯ НА МАКРОСА
            if (maccs != null)
            {
                // Offsets in macc1 and macc2 are 1-based positions from the start of each variant,
                // shifted by apbase. On the first pass apcorr = 0 + apbase - 1, so with apbase 0
                // an offset of 1 points at index 0.
                int apbase = apcorr;
                apcorr = 0;
                bool mchoice = false;
                do
                {
                    // On later passes apcorr holds the index of " і "; adding its 3 characters and
                    // apbase, then subtracting 1, makes offset 1 hit the variant's first
                    // character. Example: " і " at 6 with apbase 0 gives apcorr 8, so offset 1 is
                    // index 9.
                    if (apcorr > 0)
                        apcorr += 3;
                    apcorr += apbase;
                    sbyte[] macpn;
                    // Variants alternate between macc1 and macc2, so a third variant reuses macc1.
                    if (mchoice)
                        macpn = macc2;
                    else
                        macpn = macc1;
                    apcorr--;
                    int v;
                    for (v = 0; v < 3; v++)
                    {
                        // Each nonzero offset inside outs replaces the vowel character there with
                        // one from a second set; no replacement matches a later test, so each
                        // position changes at most once, and unlisted characters stay.
                        if (macpn[v] != 0 && apcorr + macpn[v] < outs.Length)
                        {
                            if (outs[apcorr + macpn[v]] == 'а')
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strА); }
                            if (outs[apcorr + macpn[v]] == strг_[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strА); }
                            if (outs[apcorr + macpn[v]] == 'е')
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strКв); }
                            if (outs[apcorr + macpn[v]] == strХ[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strКв); }
                            if (outs[apcorr + macpn[v]] == strС[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strКв); }
                            if (outs[apcorr + macpn[v]] == 'и')
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strБ); }
                            if (outs[apcorr + macpn[v]] == strЖ[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strБ); }
                            if (outs[apcorr + macpn[v]] == strО[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strБ); }
                            if (outs[apcorr + macpn[v]] == 'і')
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strВ); }
                            if (outs[apcorr + macpn[v]] == strЖ_[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strВ); }
                            if (outs[apcorr + macpn[v]] == strс[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strКв); }
                            if (outs[apcorr + macpn[v]] == strС_й2[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strЕ_); }
                            if (outs[apcorr + macpn[v]] == strФ[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strЕ_); }
                            if (outs[apcorr + macpn[v]] == 'о')
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strУ); }
                            if (outs[apcorr + macpn[v]] == strЗ_[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strУ); }
                            if (outs[apcorr + macpn[v]] == strС_й[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strУ); }
                            if (outs[apcorr + macpn[v]] == 'у')
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strУ_); }
                            if (outs[apcorr + macpn[v]] == strК[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strУ_); }
                            if (outs[apcorr + macpn[v]] == strО_[0])
                            { outs = outs.Remove(apcorr + macpn[v], 1); outs = outs.Insert(apcorr + macpn[v], strУ_); }
                        }
                    }
                    // /c

                    if (maccx[1] != 0)
                    {
                        // maccx[1] is removed before maccx[0]; when maccx[1] is the larger offset,
                        // the maccx[0] position is not shifted by the first removal.
                        outs = outs.Remove(apcorr + maccx[1], 1);
                    }

                    if (maccx[0] != 0)
                    {
                        outs = outs.Remove(apcorr + maccx[0], 1);
                    }

                    // The next " і " is searched in the shortened string, starting at apcorr+2 so
                    // the one just handled is skipped; when none is left apcorr becomes 0 and the
                    // loop ends.
                    if (outs.IndexOf(" і ", apcorr + 2) != -1)
                        apcorr = outs.IndexOf(" і ", apcorr + 2);
                    else
                        apcorr = 0;
                    mchoice = !mchoice;
                } while (apcorr != 0);
            }
                // Fixed-sequence corrections on the final characters the macro step produced.
                outs = outs.Replace("ҡдб", "ҡтб");
                outs = outs.Replace("Ҟдб", "Ҟтб");
                outs = outs.Replace("Ҡдб", "Ҡтб");
                outs = outs.Replace("ҝрдб", "ҝртб");
                outs = outs.Replace("ҝсдб", "ҝстб");
                outs = outs.Replace("пңс`т`і", "пңсті");
                outs = outs.Replace("пол`ҡц", "пол`ҡцc");
                // strгл lists the plain vowels and the single-character vowel forms; vel counts
                // them over the whole output, every variant included.
                string strгл = "аеиіоуғҝҰұҔҞҴҖҠҹҗҡҶҙңҚҤ";
                int vel = 0;
                for (i = 0; i < outs.Length; i++)
                {
                    if (strгл.IndexOf(outs[i]) != -1)
                        vel++;
                }
                // With exactly one vowel, the accented single characters for а, е, и, і, о, у go
                // back to plain letters; the forms for є, ї, ю and я are left as they are.
                if (vel == 1)
                {
                    outs = outs.Replace(strг_, "а");
                    outs = outs.Replace(strХ, "е");
                    outs = outs.Replace(strЖ, "и");
                    outs = outs.Replace(strЖ_, "і");
                    outs = outs.Replace(strЗ_, "о");
                    outs = outs.Replace(strК, "у");
                }

            // The finished string, possibly several variants joined by " і ", is handed back
            // through outstr.
            outstr = outs;
        }
    }
}
