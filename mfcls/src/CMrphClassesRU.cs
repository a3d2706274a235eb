/*
 * Turns a numeric triple (part, flex, inf) into a short string of letter codes by overriding
 * GetClass from CMrphClasses. GetClass first picks the leading letter or letters from part and
 * from inf, after clearing one bit of inf. It then hands the string by ref to one of the private
 * helpers, and that helper appends a suffix chosen only by flex. Most helpers append a question
 * mark for a flex they do not list, so a code can come back partly unresolved. GetClass reads no
 * instance state, so calls are independent and need no order.
 */
using System;

using mfdb;

namespace mfcls
{
	public class CMrphClassesRU : CMrphClasses
	{
		/// <summary>
		/// Returns the concatenated code and never null; for a part value with no case here, the
		/// result is the empty string.
		/// </summary>
		override public string GetClass(byte part, ushort flex, byte inf)
		{
			string outs = "";
			// Clearing bit 0x40 means inf 0x41 is treated as 1 and 0xC1 as 0x81, so every inf test
			// below sees the masked value.
			inf &= 0xBF;//without abbr

			switch (part)
			{
				case 35:
					// Only the high bit matters here: masked inf 0x81 (129) picks "W", while 0x01
					// picks "V".
					if (inf < 128)//неод ДЕШ
						outs = "V";
					else    //од ДЕШ
						outs = "W";

					// flex 3 or 15 to 17 is not listed in diesldok_code, so for example part 35
					// with inf 0 and flex 3 yields "V?".
					diesldok_code(flex, ref outs);
					break;
				case 36:
					if (inf < 128)//неод ДЕПР
					{
						outs = "U";
						dieslnedok1_code(flex, ref outs);//1-е семейство
					}
					else    //од ДЕПР
					{
						outs = "Y";
						dieslnedok2_code(flex, ref outs);//2-е семейство
					}
					break;
				case 37:
					// No starting letter is set for part 37, so the helper's four-letter pair
					// becomes the whole result, e.g. flex 1 with inf below 128 gives "UAVA".
					if (inf < 128)//неод ДЕПР
						dieslnd1_code(flex, ref outs);//1-е семейство
					else    //од ДЕПР
						dieslnd2_code(flex, ref outs);//2-е семейство
					break;

				// Parts 10, 11/17/25/28/29, 16 and 9/18/19 share prikm_code and differ only in the
				// first letter, so part 10 with flex 3 gives "BC".
				case 10:
					outs = "B";
					prikm_code(flex, ref outs);
					break;
				case 11:
				case 17:
				case 25:
				case 28:
				case 29:
					outs = "A";
					prikm_code(flex, ref outs);
					break;
				// These parts ignore flex and inf and always return a fixed code.
				case 97:
					outs = "AY";
					break;
				case 98:
					outs = "AZ";
					break;
				case 7:
				case 8:
					// The test is an exact match on 1, so masked inf 0x81 or 2 falls to the else
					// branch just like 0.
					if (inf == 1)	//od
						outs = "J";
					else			//ne od
						outs = "M";

					imen_code(flex, ref outs);
					break;
				case 5:
				case 6:
					if (inf == 1)	//od
						outs = "G";
					else			//ne od
						outs = "F";

					imen_code(flex, ref outs);
					break;
				case 13:
				case 55:
					if (inf == 1)	//od
						outs = "K";
					else			//ne od
						outs = "N";

					imen_code(flex, ref outs);
					break;
				case 14:
				case 27:
					if (inf == 1)	//od
						outs = "L";
					else			//ne od
						outs = "I";

					imenmn_code(flex, ref outs);
					break;
				// Two codes are built in one string by calling imen_code twice with the same flex.
				// For inf 1 and flex 2 the steps give "J", then "JB", then "JBG", then "JBGB".
				case 21:
				case 24:
				case 38:
				case 39:
					if (inf == 1)	//od
						outs = "J";
					else			//ne od
						outs = "M";

					imen_code(flex, ref outs);

					if (inf == 1)	//od
						outs += "G";
					else			//ne od
						outs += "F";

					imen_code(flex, ref outs);
					break;
				// Same two-code build as above with the second letter from the K/N pair; inf 0 and
				// flex 5 give "MENE".
				case 22:
				case 40:
					if (inf == 1)	//od
						outs = "J";
					else			//ne od
						outs = "M";

					imen_code(flex, ref outs);

					if (inf == 1)	//od
						outs += "K";
					else			//ne od
						outs += "N";

					imen_code(flex, ref outs);
					break;
				// Here both codes come from the G/F and K/N pairs; inf 1 and flex 1 give "GAKA".
				case 23:
				case 41:
					if (inf == 1)	//od
						outs = "G";
					else			//ne od
						outs = "F";

					imen_code(flex, ref outs);

					if (inf == 1)	//od
						outs += "K";
					else			//ne od
						outs += "N";

					imen_code(flex, ref outs);
					break;
				// Parts 15, 64, 61, 62 and 63 all start with "O" and differ only in the suffix
				// table. zaim_code appends digits, while the other four use the letter ranges A–F,
				// G–L, M–R and S–X, so flex 1 gives "O1", "OA", "OG", "OM" or "OS".
				case 15:
					outs = "O";
					zaim_code(flex, ref outs);
					break;
				case 64:
					outs = "O";
					zaimm_code(flex, ref outs);
					break;
				case 61:
					outs = "O";
					zaimf_code(flex, ref outs);
					break;
				case 62:
					outs = "O";
					zaimn_code(flex, ref outs);
					break;
				case 63:
					outs = "O";
					zaimpl_code(flex, ref outs);
					break;
				// Ignores flex, so any flex yields "OZ".
				case 105:
				case 106:
				case 107:
					outs = "OZ";
					break;
				case 16:
					outs = "R";
					prikm_code(flex, ref outs);
					break;
				case 9:
				case 18:
				case 19:
					outs = "H";
					prikm_code(flex, ref outs);
					break;
				// outs is still empty for parts 32 to 34, so the prizv helper alone decides the
				// whole result.
				case 32:
					prizv1_code(flex, ref outs);//1-ое семейство
					break;
				case 33:
					prizv2_code(flex, ref outs);//2-ое семейство
					break;
				case 34:
					prizv_code(flex, ref outs);//просто признак
					break;
				case 71:
					outs = "T0";
					break;
				case 76:
					outs = "X0";
					break;
				// The bit tests run in order and each match overwrites the last, so the highest of
				// bits 1 to 16 wins: inf 3 gives "PD" then "PC". A masked inf with only bit 32 or
				// 128 set matches none and is not 0, so it returns "".
				case 75:
					if ((inf & 1) != 0) outs = "PD";
					if ((inf & 2) != 0) outs = "PC";
					if ((inf & 4) != 0) outs = "PF";
					if ((inf & 8) != 0) outs = "PB";
					if ((inf & 16) != 0) outs = "PE";
					if (inf == 0) outs = "P0";
					break;
				case 73:

					// These are exact matches on the masked value, so inf 0x81 or 4 both fall to
					// "S0".
					switch (inf)
					{
						case 1:		//опред
							outs = "SS";
							break;
						case 2:	//неопр
							outs = "SC";
							break;
						case 3:	//част
							outs = "SSSC";
							break;
						default:		//все остальные
							outs = "S0";
							break;
					}

					break;
				case 74:
					outs = "Z0";
					break;
				case 72:
					outs = "Q0";
					break;
				case 79:
					outs = "2A";
					break;
			}
			return outs;
		}

		/// <summary>
		/// Appends one letter for part 35. Flex values 3 and 15 to 17, and any above 18, append
		/// "?".
		/// </summary>
		private void diesldok_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "A"; break;
				case 2: outs += "L"; break;
				case 4: outs += "M"; break;
				case 5: outs += "B"; break;
				case 6: outs += "E"; break;
				case 7: outs += "C"; break;
				case 8: outs += "F"; break;
				case 9: outs += "D"; break;
				case 10: outs += "G"; break;
				case 11: outs += "H"; break;
				case 12: outs += "I"; break;
				case 13: outs += "J"; break;
				case 14: outs += "K"; break;
				case 18: outs += "N"; break;
				default: outs += "?"; break;
			}
		}

		/// <summary>
		/// Suffix table for part 36 when inf is below 128; it covers flex 1 to 22 except 3 and 17,
		/// plus 26, and two of these append digits rather than letters.
		/// </summary>
		private void dieslnedok1_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "A"; break;
				case 2: outs += "L"; break;
				case 4: outs += "M"; break;
				case 5: outs += "N"; break;
				case 6: outs += "Q"; break;
				case 7: outs += "O"; break;
				case 8: outs += "R"; break;
				case 9: outs += "P"; break;
				case 10: outs += "S"; break;
				case 11: outs += "B"; break;
				case 12: outs += "E"; break;
				case 13: outs += "C"; break;
				case 14: outs += "F"; break;
				case 15: outs += "D"; break;
				case 16: outs += "G"; break;
				case 18: outs += "1"; break;
				case 19: outs += "H"; break;
				case 20: outs += "I"; break;
				case 21: outs += "J"; break;
				case 22: outs += "K"; break;
				case 26: outs += "2"; break;
				default: outs += "?"; break;
			}
		}
		/// <summary>
		/// Suffix table for part 36 when inf has the high bit set. Flex 5 to 10, accepted by
		/// dieslnedok1_code, are not listed here and append "?".
		/// </summary>
		private void dieslnedok2_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "A"; break;
				case 2: outs += "L"; break;
				case 4: outs += "M"; break;
				case 11: outs += "B"; break;
				case 12: outs += "E"; break;
				case 13: outs += "C"; break;
				case 14: outs += "F"; break;
				case 15: outs += "D"; break;
				case 16: outs += "G"; break;
				case 18: outs += "N"; break;
				case 19: outs += "H"; break;
				case 20: outs += "I"; break;
				case 21: outs += "J"; break;
				case 22: outs += "K"; break;
				case 26: outs += "O"; break;
				default: outs += "?"; break;
			}
		}
		/// <summary>
		/// Appends a "U" code and usually a "V" code in one go; flex 11 to 16 and 18 append only
		/// the "U" code, e.g. flex 11 gives "UB".
		/// </summary>
		private void dieslnd1_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "UAVA"; break;
				case 2: outs += "ULVL"; break;
				case 4: outs += "UMVM"; break;
				case 5: outs += "UNVB"; break;
				case 6: outs += "UQVE"; break;
				case 7: outs += "UOVC"; break;
				case 8: outs += "URVF"; break;
				case 9: outs += "UPVD"; break;
				case 10: outs += "USVG"; break;
				case 11: outs += "UB"; break;
				case 12: outs += "UE"; break;
				case 13: outs += "UC"; break;
				case 14: outs += "UF"; break;
				case 15: outs += "UD"; break;
				case 16: outs += "UG"; break;
				case 18: outs += "U1"; break;
				case 19: outs += "UHVH"; break;
				case 20: outs += "UIVI"; break;
				case 21: outs += "UJVJ"; break;
				case 22: outs += "UKVK"; break;
				case 26: outs += "U2VN"; break;
				default: outs += "U?V?"; break;
			}
		}
		/// <summary>
		/// Like dieslnd1_code but with "Y" and "W" codes; flex 5 to 10 append only a "W" code and
		/// flex 11 to 18 only a "Y" code.
		/// </summary>
		private void dieslnd2_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "YAWA"; break;
				case 2: outs += "YLWL"; break;
				case 4: outs += "YMWM"; break;
				case 5: outs += "WB"; break;
				case 6: outs += "WE"; break;
				case 7: outs += "WC"; break;
				case 8: outs += "WF"; break;
				case 9: outs += "WD"; break;
				case 10: outs += "WG"; break;
				case 11: outs += "YB"; break;
				case 12: outs += "YE"; break;
				case 13: outs += "YC"; break;
				case 14: outs += "YF"; break;
				case 15: outs += "YD"; break;
				case 16: outs += "YG"; break;
				case 18: outs += "YN"; break;
				case 19: outs += "YHWH"; break;
				case 20: outs += "YIWI"; break;
				case 21: outs += "YJWJ"; break;
				case 22: outs += "YKWK"; break;
				case 26: outs += "YOWN"; break;
				default: outs += "Y?W?"; break;
			}
		}
		/// <summary>
		/// Maps flex 1 to 24 directly onto the letters A to X, so flex n appends the n-th letter of
		/// the alphabet.
		/// </summary>
		private void prikm_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "A"; break;
				case 2: outs += "B"; break;
				case 3: outs += "C"; break;
				case 4: outs += "D"; break;
				case 5: outs += "E"; break;
				case 6: outs += "F"; break;
				case 7: outs += "G"; break;
				case 8: outs += "H"; break;
				case 9: outs += "I"; break;
				case 10: outs += "J"; break;
				case 11: outs += "K"; break;
				case 12: outs += "L"; break;
				case 13: outs += "M"; break;
				case 14: outs += "N"; break;
				case 15: outs += "O"; break;
				case 16: outs += "P"; break;
				case 17: outs += "Q"; break;
				case 18: outs += "R"; break;
				case 19: outs += "S"; break;
				case 20: outs += "T"; break;
				case 21: outs += "U"; break;
				case 22: outs += "V"; break;
				case 23: outs += "W"; break;
				case 24: outs += "X"; break;
				default: outs += "?"; break;
			}
		}

		/// <summary>
		/// Flex 7 is not listed, so flex 7 appends "?" even though 6 and 8 are handled.
		/// </summary>
		private void imen_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "A"; break;
				case 2: outs += "B"; break;
				case 3: outs += "C"; break;
				case 4: outs += "D"; break;
				case 5: outs += "E"; break;
				case 6: outs += "F"; break;
				case 8: outs += "H"; break;
				case 9: outs += "I"; break;
				case 10: outs += "J"; break;
				case 11: outs += "K"; break;
				case 12: outs += "L"; break;
				case 13: outs += "M"; break;
				default: outs += "?"; break;
			}
		}
		/// <summary>
		/// Only flex 8 to 13 are valid here and they map to A to F, so flex 1 appends "?".
		/// </summary>
		private void imenmn_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 8: outs += "A"; break;
				case 9: outs += "B"; break;
				case 10: outs += "C"; break;
				case 11: outs += "D"; break;
				case 12: outs += "E"; break;
				case 13: outs += "F"; break;
				default: outs += "?"; break;
			}
		}
		/// <summary>
		/// Flex 1 to 6 append the same digit, anything else appends "?".
		/// </summary>
		private void zaim_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "1"; break;
				case 2: outs += "2"; break;
				case 3: outs += "3"; break;
				case 4: outs += "4"; break;
				case 5: outs += "5"; break;
				case 6: outs += "6"; break;
				default: outs += "?"; break;
			}
		}
		private void zaimm_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "A"; break;
				case 2: outs += "B"; break;
				case 3: outs += "C"; break;
				case 4: outs += "D"; break;
				case 5: outs += "E"; break;
				case 6: outs += "F"; break;
				default: outs += "?"; break;
			}
		}
		private void zaimf_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "G"; break;
				case 2: outs += "H"; break;
				case 3: outs += "I"; break;
				case 4: outs += "J"; break;
				case 5: outs += "K"; break;
				case 6: outs += "L"; break;
				default: outs += "?"; break;
			}
		}
		private void zaimn_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "M"; break;
				case 2: outs += "N"; break;
				case 3: outs += "O"; break;
				case 4: outs += "P"; break;
				case 5: outs += "Q"; break;
				case 6: outs += "R"; break;
				default: outs += "?"; break;
			}
		}
		private void zaimpl_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "S"; break;
				case 2: outs += "T"; break;
				case 3: outs += "U"; break;
				case 4: outs += "V"; break;
				case 5: outs += "W"; break;
				case 6: outs += "X"; break;
				default: outs += "?"; break;
			}
		}
		/// <summary>
		/// Flex 1 to 7 append a single "J" code, 8 to 14 a single "G" code, and 15 to 21 a "J" and
		/// a "G" code together.
		/// </summary>
		private void prizv_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "JA"; break;
				case 2: outs += "JB"; break;
				case 3: outs += "JC"; break;
				case 4: outs += "JD"; break;
				case 5: outs += "JE"; break;
				case 6: outs += "JF"; break;
				case 7: outs += "JG"; break;
				case 8: outs += "GA"; break;
				case 9: outs += "GB"; break;
				case 10: outs += "GC"; break;
				case 11: outs += "GD"; break;
				case 12: outs += "GE"; break;
				case 13: outs += "GF"; break;
				case 14: outs += "GG"; break;
				case 15: outs += "JHGH"; break;
				case 16: outs += "JIGI"; break;
				case 17: outs += "JJGJ"; break;
				case 18: outs += "JKGK"; break;
				case 19: outs += "JLGL"; break;
				case 20: outs += "JMGM"; break;
				case 21: outs += "JNGN"; break;
				default: outs += "J?G?"; break;
			}

		}
		/// <summary>
		/// Every listed flex appends a matching "J" and "G" pair, e.g. flex 3 gives "JCGC".
		/// </summary>
		private void prizv1_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "JAGA"; break;
				case 2: outs += "JBGB"; break;
				case 3: outs += "JCGC"; break;
				case 4: outs += "JDGD"; break;
				case 5: outs += "JEGE"; break;
				case 6: outs += "JFGF"; break;
				case 7: outs += "JGGG"; break;
				case 8: outs += "JHGH"; break;
				case 9: outs += "JIGI"; break;
				case 10: outs += "JJGJ"; break;
				case 11: outs += "JKGK"; break;
				case 12: outs += "JLGL"; break;
				case 13: outs += "JMGM"; break;
				case 14: outs += "JNGN"; break;
				default: outs += "J?G?"; break;
			}

		}
		/// <summary>
		/// Flex 1 appends one "J" code followed by fourteen "G" codes, GA to GN; every other listed
		/// flex appends a single "J" code.
		/// </summary>
		private void prizv2_code(UInt16 flex, ref string outs)
		{
			switch (flex)
			{
				case 1: outs += "JAGAGBGCGDGEGFGGGHGIGJGKGLGMGN"; break;
				case 2: outs += "JB"; break;
				case 3: outs += "JC"; break;
				case 4: outs += "JD"; break;
				case 5: outs += "JE"; break;
				case 6: outs += "JF"; break;
				case 7: outs += "JG"; break;
				case 8: outs += "JH"; break;
				case 9: outs += "JI"; break;
				case 10: outs += "JJ"; break;
				case 11: outs += "JK"; break;
				case 12: outs += "JL"; break;
				case 13: outs += "JM"; break;
				case 14: outs += "JN"; break;
				default: outs += "J?"; break;
			}
		}

		/// <summary>
		/// Passes 1049 and mptr to the base constructor and also assigns them directly to lang_id
		/// and mrph.
		/// </summary>
		public CMrphClassesRU(TMorph mptr)
			: base(1049, mptr)
		{
			lang_id = 1049;
			mrph = mptr;
		}
	}
}
