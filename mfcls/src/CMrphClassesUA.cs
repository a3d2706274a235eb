/*
 * Supplies the ANSI_UKR mapping from a part byte, a grammar code and owner flags to the class
 * pairs collected by CMrphClasses.GetClasses. GetClass picks a leading letter from the part code,
 * sometimes from bits of inf, and then one helper table appends the second letter from flex. Some
 * parts emit several pairs or a fixed pair. Each branch and helper leaves the result as whole
 * two-letter pairs, which the base class's repeat removal and sort step through two characters at
 * a time. Part codes not listed yield an empty string.
 */
using mfdb;

namespace mfcls
{
	public class CMrphClassesUA : CMrphClasses
	{
		public CMrphClassesUA(TMorph mptr) : base(TMorph.CLang.ANSI_UKR, mptr)
		{
			lang_id = TMorph.CLang.ANSI_UKR;
			mrph = mptr;
		}

		public override string GetClass(byte part, ushort flex, byte inf)
		{
			string cls = "";
			// Clearing bit 0x40 keeps it out of every test below; e.g. inf 0x41 compares as 1 and
			// selects the alternate noun letter.
			inf = (byte) (inf & 0xbf);
			switch (part)
			{
				case TMorph.P_D_S:
					// Bit 0x80 of inf picks "V" or "W"; the helper then completes the pair.
					if (inf < 0x80) cls = "V";
					else            cls = "W";

					diesldok_code(flex, ref cls);
					break;
				// Same bit 0x80 test, choosing between "U" and "Y".
				case TMorph.P_D_N:
					if (inf < 0x080) cls = "U";
					else             cls = "Y";
					dieslnedok_code(flex, ref cls);
					break;
				case TMorph.P_D_NS:
					// cls starts empty here and the helper writes whole pairs, e.g. flex 3 with
					// inf below 0x80 gives "UCVC".
					if (inf < 0x080) dieslnd1_code(flex, ref cls);
					else             dieslnd2_code(flex, ref cls);
					break;
				case TMorph.P_D_P:
					cls = "B";
					prikm_code(flex, ref cls);
					break;
				case TMorph.P_P:
				case TMorph.P_P_MNOG:
				case TMorph.P_P_ST:
				case TMorph.P_P_NAI_ST:
				case TMorph.P_P_PRIS:
					cls = "A";
					prikm_code(flex, ref cls);
					break;
				// Fixed codes with no flex table.
				case 97:
					cls = "AY";
					break;
				case 98:
					cls = "AZ";
					break;
				case TMorph.P_I_M:
				case TMorph.P_I_M_L:
					// Only inf exactly 1 after masking selects the alternate letter; every other
					// value, including other bit mixes, falls to "M".
					if (inf == 1) cls = "J";
					else          cls = "M";
					imen_code(flex, ref cls);
					break;
				case TMorph.P_I_F:
				case TMorph.P_I_F_L:
					if (inf == 1) cls = "G";
					else          cls = "F";
					imen_code(flex, ref cls);
					break;
				case TMorph.P_I_SER:
				case TMorph.P_I_SER_L:
					if (inf == 1) cls = "K";
					else          cls = "N";
					imen_code(flex, ref cls);
					break;
				case TMorph.P_I_MNOG_A:
				case TMorph.P_I_MNOG_A_FL:
					// Plural forms use imenmn_code, whose table starts at flex 8.
					if (inf == 1) cls = "L";
					else          cls = "I";
					imenmn_code(flex, ref cls);
					break;
				// Two pairs sharing one flex letter, e.g. flex 3 with inf 0 gives "MCFC".
				case TMorph.P_I_M_F:
				case TMorph.P_I_F_M_L:
				case TMorph.P_I_M_F_o:
				case TMorph.P_I_F_M_o:
					if (inf == 1) cls = "J";
					else          cls = "M";
					imen_code(flex, ref cls);
					if (inf == 1) cls += "G";
					else          cls += "F";
					imen_code(flex, ref cls);
					break;
				case TMorph.P_I_M_SER_L:
				case TMorph.P_I_M_SER:
					if (inf == 1) cls = "J";
					else          cls = "M";
					imen_code(flex, ref cls);
					if (inf == 1) cls += "K";
					else          cls += "N";
					imen_code(flex, ref cls);
					break;
				case TMorph.P_I_F_SER_L:
				case TMorph.P_I_F_SER:
					if (inf == 1) cls = "G";
					else          cls = "F";
					imen_code(flex, ref cls);
					if (inf == 1) cls += "K";
					else          cls += "N";
					imen_code(flex, ref cls);
					break;
				// Pronoun parts share the leading "O"; parts 61, 62 and 63 switch to other letter
				// ranges.
				case TMorph.P_Z:
				case TMorph.P_Z_P:
					cls = "O";
					zaimm_code(flex, ref cls);
					break;
				case 61:
					cls = "O";
					zaimf_code(flex, ref cls);
					break;
				case 62:
					cls = "O";
					zaimn_code(flex, ref cls);
					break;
				case 63:
					cls = "O";
					zaimpl_code(flex, ref cls);
					break;
				case 105:
				case 106:
				case 107:
					cls = "OZ";
					break;
				case 16:
					cls = "R";
					prikm_code(flex, ref cls);
					break;
				case TMorph.P_K_POR:
				case TMorph.P_K_TYPE1:
				case TMorph.P_K_TYPE2:
					cls = "H";
					prikm_code(flex, ref cls);
					break;
				// These three cases leave cls empty and let the helper write complete pairs.
				case TMorph.P_M_F1:
					prizv1_code(flex, ref cls);
					break;
				case TMorph.P_M_F2:
					prizv2_code(flex, ref cls);
					break;
				case TMorph.P_M_F:
					prizv_code(flex, ref cls);
					break;
				case TMorph.P_PRISL:
					// Codes ending in "0" carry no flex letter.
					cls = "T0";
					break;
				case TMorph.P_VSTAVNE:
					cls = "X0";
					break;
				case TMorph.P_PRYIMEN:
					// Later tests overwrite earlier ones, so the highest set bit among 0x01 to
					// 0x10 wins: inf 0x05 yields "PF". A nonzero inf with none of these bits, e.g.
					// 0x20, leaves cls empty.
					if ((inf & 0x01) != 0) cls = "PD";
					if ((inf & 0x02) != 0) cls = "PC";
					if ((inf & 0x04) != 0) cls = "PF";
					if ((inf & 0x08) != 0) cls = "PB";
					if ((inf & 0x10) != 0) cls = "PE";
					if (inf == 0) cls = "P0";
					break;
				case TMorph.P_SPOLUCH:
					switch (inf)
					{
						case 0x01: cls = "SS"; break;
						case 0x02: cls = "SC"; break;
						// Value 3 has both low bits set and emits both pairs.
						case 0x03: cls = "SSSC"; break;
						default:   cls = "S0"; break;
					}
					break;
				case TMorph.P_VYHUK:
					cls = "Z0";
					break;
				case TMorph.P_CHASTKA:
					cls = "N0";
					break;
				case TMorph.P_ABBR:
					cls = "2A";
					break;
			}
			// Empty for any part not listed, so that form adds nothing to GetClasses.
			return cls;
		}

		/// <summary>
		/// Second letter of a "V"/"W" pair: flex 1 to 10 map to A to J, 11 to 14 to R to U, 17 and
		/// 18 to V and W, and anything else, including 15 and 16, to "?".
		/// </summary>
		private void diesldok_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "A";     break;
				case 2:  outs += "B";     break;
				case 3:  outs += "C";     break;
				case 4:  outs += "D";     break;
				case 5:  outs += "E";     break;
				case 6:  outs += "F";     break;
				case 7:  outs += "G";     break;
				case 8:  outs += "H";     break;
				case 9:  outs += "I";     break;
				case 10: outs += "J";     break;
				case 11: outs += "R";     break;
				case 12: outs += "S";     break;
				case 13: outs += "T";     break;
				case 14: outs += "U";     break;
				case 17: outs += "V";     break;
				case 18: outs += "W";     break;
				default: outs += "?";     break;
			}
		}


		/// <summary>
		/// Second letter of a "U"/"Y" pair; flex 17, 23, 24 and any value outside the table give
		/// "?".
		/// </summary>
		private void dieslnedok_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "A"; break;
				case 2:  outs += "B"; break;
				case 3:  outs += "C"; break;
				case 4:  outs += "D"; break;
				case 5:  outs += "E"; break;
				case 6:  outs += "F"; break;
				case 7:  outs += "G"; break;
				case 8:  outs += "H"; break;
				case 9:  outs += "I"; break;
				case 10: outs += "J"; break;
				case 11: outs += "K"; break;
				case 12: outs += "L"; break;
				case 13: outs += "M"; break;
				case 14: outs += "N"; break;
				case 15: outs += "O"; break;
				case 16: outs += "P"; break;
				case 18: outs += "Q"; break;
				case 19: outs += "R"; break;
				case 20: outs += "S"; break;
				case 21: outs += "T"; break;
				case 22: outs += "U"; break;
				case 25: outs += "V"; break;
				case 26: outs += "W"; break;
				default: outs += "?"; break;
			}
		}

		/// <summary>
		/// Writes complete pairs: the four-letter entries add a V pair after the U pair, while flex
		/// 11 to 16 and 18 emit only the U pair. The default "U?V?" still keeps pairs aligned.
		/// </summary>
		private void dieslnd1_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "UAVA"; break;
				case 2:  outs += "UBVA"; break;
				case 3:  outs += "UCVC"; break;
				case 4:  outs += "UDVD"; break;
				case 5:  outs += "UEVE"; break;
				case 6:  outs += "UFVF"; break;
				case 7:  outs += "UGVG"; break;
				case 8:  outs += "UHVH"; break;
				case 9:  outs += "UIVI"; break;
				case 10: outs += "UJVJ"; break;
				case 11: outs += "UK"; break;
				case 12: outs += "UL"; break;
				case 13: outs += "UM"; break;
				case 14: outs += "UN"; break;
				case 15: outs += "UO"; break;
				case 16: outs += "UP"; break;
				case 18: outs += "UQ"; break;
				case 19: outs += "URVR"; break;
				case 20: outs += "USVS"; break;
				case 21: outs += "UTVT"; break;
				case 22: outs += "UUVU"; break;
				case 25: outs += "UVVV"; break;
				case 26: outs += "UWVW"; break;
				default: outs += "U?V?"; break;
			}
		}

		/// <summary>
		/// Same layout as dieslnd1_code, with Y and W as the leading letters.
		/// </summary>
		private void dieslnd2_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "YAWA"; break;
				case 2:  outs += "YBWA"; break;
				case 3:  outs += "YCWC"; break;
				case 4:  outs += "YDWD"; break;
				case 5:  outs += "YEWE"; break;
				case 6:  outs += "YFWF"; break;
				case 7:  outs += "YGWG"; break;
				case 8:  outs += "YHWH"; break;
				case 9:  outs += "YIWI"; break;
				case 10: outs += "YJWJ"; break;
				case 11: outs += "YK"; break;
				case 12: outs += "YL"; break;
				case 13: outs += "YM"; break;
				case 14: outs += "YN"; break;
				case 15: outs += "YO"; break;
				case 16: outs += "YP"; break;
				case 18: outs += "YQ"; break;
				case 19: outs += "YRWR"; break;
				case 20: outs += "YSWS"; break;
				case 21: outs += "YTWT"; break;
				case 22: outs += "YUWU"; break;
				case 25: outs += "YVWV"; break;
				case 26: outs += "YWWW"; break;
				default: outs += "Y?W?"; break;
			}
		}

		/// <summary>
		/// Shared by the P_P group, P_D_P, part 16 and the P_K_ group; flex 1 to 24 map to A to X
		/// in order.
		/// </summary>
		private void prikm_code(ushort flex, ref string outs)

		{
			switch (flex)
			{
				case 1:  outs += "A"; break;
				case 2:  outs += "B"; break;
				case 3:  outs += "C"; break;
				case 4:  outs += "D"; break;
				case 5:  outs += "E"; break;
				case 6:  outs += "F"; break;
				case 7:  outs += "G"; break;
				case 8:  outs += "H"; break;
				case 9:  outs += "I"; break;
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
		/// Flex 1 to 14 map to A to N; used by every single and combined noun case.
		/// </summary>
		private void imen_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "A"; break;
				case 2:  outs += "B"; break;
				case 3:  outs += "C"; break;
				case 4:  outs += "D"; break;
				case 5:  outs += "E"; break;
				case 6:  outs += "F"; break;
				case 7:  outs += "G"; break;
				case 8:  outs += "H"; break;
				case 9:  outs += "I"; break;
				case 10: outs += "J"; break;
				case 11: outs += "K"; break;
				case 12: outs += "L"; break;
				case 13: outs += "M"; break;
				case 14: outs += "N"; break;
				default: outs += "?"; break;
			}
		}

		/// <summary>
		/// Only flex 8 to 14 are mapped, onto A to G.
		/// </summary>
		private void imenmn_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 8:   outs += "A"; break;
				case 9:   outs += "B"; break;
				case 10:  outs += "C"; break;
				case 11:  outs += "D"; break;
				case 12:  outs += "E"; break;
				case 13:  outs += "F"; break;
				case 14:  outs += "G"; break;
				default:  outs += "?"; break;
			}
		}
		/// <summary>
		/// The four pronoun tables share the leading "O" and flex 1 to 6 but use the ranges A to F,
		/// G to L, M to R and S to X, which keeps their outputs distinct.
		/// </summary>
		private void zaimm_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "A"; break;
				case 2:  outs += "B"; break;
				case 3:  outs += "C"; break;
				case 4:  outs += "D"; break;
				case 5:  outs += "E"; break;
				case 6:  outs += "F"; break;
				default: outs += "?"; break;
			}
		}

		private void zaimf_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "G"; break;
				case 2:  outs += "H"; break;
				case 3:  outs += "I"; break;
				case 4:  outs += "J"; break;
				case 5:  outs += "K"; break;
				case 6:  outs += "L"; break;
				default: outs += "?"; break;
			}
		}

		private void zaimn_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "M"; break;
				case 2:  outs += "N"; break;
				case 3:  outs += "O"; break;
				case 4:  outs += "P"; break;
				case 5:  outs += "Q"; break;
				case 6:  outs += "R"; break;
				default: outs += "?"; break;
			}
		}

		private void zaimpl_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "S"; break;
				case 2:  outs += "T"; break;
				case 3:  outs += "U"; break;
				case 4:  outs += "V"; break;
				case 5:  outs += "W"; break;
				case 6:  outs += "X"; break;
				default: outs += "?"; break;
			}
		}

		/// <summary>
		/// Flex 1 to 7 emit a J pair, 8 to 14 a G pair with letters restarting at A, and 15 to 21
		/// both; e.g. flex 9 gives "GB".
		/// </summary>
		private void prizv_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "JA"; break;
				case 2:  outs += "JB"; break;
				case 3:  outs += "JC"; break;
				case 4:  outs += "JD"; break;
				case 5:  outs += "JE"; break;
				case 6:  outs += "JF"; break;
				case 7:  outs += "JG"; break;
				case 8:  outs += "GA"; break;
				case 9:  outs += "GB"; break;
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
		/// Flex 1 to 14 emit both a J and a G pair with the same letter.
		/// </summary>
		private void prizv1_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "JAGA"; break;
				case 2:  outs += "JBGB"; break;
				case 3:  outs += "JCGC"; break;
				case 4:  outs += "JDGD"; break;
				case 5:  outs += "JEGE"; break;
				case 6:  outs += "JFGF"; break;
				case 7:  outs += "JGGG"; break;
				case 8:  outs += "JHGH"; break;
				case 9:  outs += "JIGI"; break;
				case 10: outs += "JJGJ"; break;
				case 11: outs += "JKGK"; break;
				case 12: outs += "JLGL"; break;
				case 13: outs += "JMGM"; break;
				case 14: outs += "JNGN"; break;
				default: outs += "J?G?"; break;
			}
		}

		/// <summary>
		/// Flex 1 emits "JA" plus all fourteen G pairs from GA to GN; each other listed flex emits
		/// one J pair.
		/// </summary>
		private void prizv2_code(ushort flex, ref string outs)
		{
			switch (flex)
			{
				case 1:  outs += "JAGAGBGCGDGEGFGGGHGIGJGKGLGMGN"; break;
				case 2:  outs += "JB"; break;
				case 3:  outs += "JC"; break;
				case 4:  outs += "JD"; break;
				case 5:  outs += "JE"; break;
				case 6:  outs += "JF"; break;
				case 7:  outs += "JG"; break;
				case 8:  outs += "JH"; break;
				case 9:  outs += "JI"; break;
				case 10: outs += "JJ"; break;
				case 11: outs += "JK"; break;
				case 12: outs += "JL"; break;
				case 13: outs += "JM"; break;
				case 14: outs += "JN"; break;
				default: outs += "J?"; break;
			}
		}
	};
}
