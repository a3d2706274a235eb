/*
 * Splits text, held in a string or read from a file in buffered chunks, into a sequence of tokens,
 * each with a numeric kind and an offset. Callers first call InitStr, InitStrWithStars or InitText
 * and then call GetNextWord repeatedly. GetNextWord hands the shared buffer and position to
 * NextWord, which classifies each char with test_symbol and grows the token until a char of an
 * incompatible kind ends it. Char kinds come from the constructor's alphabet, fixed separator and
 * digit lists, control-char ranges and the range table built by InitDiapazon. For files, NextWord
 * refills the buffer near its end and keeps the last left_porcion chars. Dispose resets all
 * reading state and closes the file.
 */
using System;
using System.Text;
using System.IO;

namespace Analyze
{
	
	
	/// <summary>
	/// Holds one input at a time; an Init method must run before GetNextWord, since it builds the
	/// range table and fills current_part.
	/// </summary>
	public class TxtParser: IDisposable
	{

		/// <summary>
		/// Alphabet given to the constructor: test_symbol gives kind 101 to chars in its first half
		/// and 102 to those in its second half; with an odd length the middle char falls in the
		/// second half.
		/// </summary>
		private string abc;
		/// <summary>
		/// Buffer size in chars; the refill logic in NextWord runs only while end_array equals this
		/// value, that is, while the last read filled the buffer.
		/// </summary>
		private int porcion = 32000;
		/// <summary>
		/// Chars kept from the buffer end on a refill; half of it (500) is both the lookahead
		/// length and the distance from the buffer end at which a refill starts.
		/// </summary>
		private int left_porcion = 1000;

		/// <summary>
		/// test_symbol compares only the first char of each entry, and a match gives kind 105 over
		/// an alphabet match; space and \0 still end up as 108, because the control-range checks
		/// come later and return first.
		/// </summary>
		private String[] separator = new String[75]{",",".","…",";"," ","\u00A0","\'",
													 ")","(","!","?","’","‘","′","‛","‵","`","´","ʹ","ʻ",
													 "ʼ","ʽ","ˊ","ˋ","̓","ʹ","΄","᾽","᾿","`",
													 "῾","ՙ","՚","՛","՝","׳","॔","-",
													 ":",";","[","\\","]","{","|","}","/",
													 "–","—","―","⁃", "\0","\"","#","$","%","&","(",")",
													 "*","+","-",".","/","<","=",">","@",
													 "«","»","„","”","“","_","~"};


		/// <summary>
		/// ASCII digits, given kind 103 by test_symbol.
		/// </summary>
		private Char [] cifra = new Char [10] {'1','2','3','4','5','6','7','8','9','0'};

		/// <summary>
		/// Number of valid chars in current_part; NextWord treats reaching this index as the end of
		/// data, and podgruzka_array lowers it when the file runs out.
		/// </summary>
		private int end_array = 1000;
		private Char[] current_part;
		private Char b;

		/// <summary>
		/// Index in current_part where the next token starts; NextWord advances it by ref, and a
		/// refill moves it to the shifted index.
		/// </summary>
		private int position;

		private String path;
		private Encoding enc;
		private BinaryReader fpart;
		private FileStream fs;
		
		private Char[,] diapazons;					// диапазоны символов,  для физ.симов(исп. для слов)
		
		/// <summary>
		/// All of these are also in separator, so test_symbol gives them 105; the apostrophe rule
		/// in NextWord keeps one inside a word only when the chars on both sides are of kind 101,
		/// 102 or -1.
		/// </summary>
		private Char[] apostrof = new Char[27] {'\'','’','‘','′','‛','‵','`','´','ʹ','ʻ',
												  'ʼ','ʽ','ˊ','ˋ','̓','ʹ','΄','᾽','᾿','`',
												  '῾','ՙ','՚','՛','՝','׳','॔'};
		
		private Char[] znak_prepinaniya = new Char[11]{',','.',';','-',':','!','?','–','—','—','–'};
		
		/// <summary>
		/// A token that starts with a run of these chars becomes kind 5 when end_sent accepts what
		/// follows the run.
		/// </summary>
		private Char[] end_sentence = new Char[ 8] { '.','!','?','…','⋯',':',';','…'};

		private Char[] upr_simvol = new Char[28] {'\0','\u0001','\u0002','\u0003','\u0004','\u0005','\u0006','\u0007','\b','\t',
													'\n','\v','\f','\r','\u000e','\u000f','\u0010','\u0011','\u0012',
													'\u0013','\u0014','\u0015','\u0016','\u0017','\u0018','\u0019',' ','\u001a'	
												};
		
		// конструкторы
		public TxtParser(string abc_)
		{
			// Only stores the alphabet; no buffer exists until an Init method runs.
			abc = abc_;
		}

		/// <summary>
		/// Leaves current_part and end_array as they are; the next Init call replaces them.
		/// </summary>
		public void Dispose()
		{
			position = 0;
			end_file = false;
			global_position = 0;
			withStar = false;
			if( fs != null)
			{
				fs.Close();
				fs = null;
			}
			if(fpart != null)
			{
				fpart.Close();
				fpart = null;
			}
		}
        
		public void InitStr(string instr)
		{
			
			// Reinitialising from a string starts over: Dispose resets the read position, the
			// offsets, the end flag and star mode, and closes a file opened earlier.
			Dispose();
			InitDiapazon(ref diapazons);

			current_part = instr.ToCharArray();
			end_array = current_part.Length;
			// A longer string is still used in full; only a warning is written.
			if(end_array > 64000)
			{
				Console.WriteLine("Занадто великий об'єм вхідного рядка. Використовуйте ініціалізацію через файл!");
			}
			
		}

		private bool withStar = false;
		/// <summary>
		/// Same as InitStr, but '*' then joins words: it may start or continue a kind-1 token, and
		/// a letter after it stays in the word. GetNextWord still reports such a word as kind 2,
		/// because '*' is not one of the chars it accepts.
		/// </summary>
		public void InitStrWithStars(string instr)
		{
			InitStr(instr);
			// Set after InitStr, because the Dispose call inside InitStr clears it.
			withStar = true;
		}

        
		/// <summary>
		/// Opens the file for shared reading, picks the encoding from its byte-order mark and reads
		/// the first porcion chars; with a shorter file end_array ends up below porcion, so no
		/// refill is ever tried.
		/// </summary>
		public void  InitText(string path_)
		{
			
			Dispose();
			InitDiapazon(ref diapazons);

			path = path_;
			fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			set_encoding(fs, ref enc);
			fpart = new BinaryReader(fs, enc);
			current_part = fpart.ReadChars(porcion);
			end_array = current_part.Length;
		}
		
		/// <summary>
		/// Reads up to three bytes and leaves the stream just past any recognised byte-order mark.
		/// A file with fewer than three bytes gets -1 from ReadByte and takes the default branch.
		/// </summary>
		private void set_encoding( FileStream fstr, ref Encoding enc_in)
		{
			int b1 = fstr.ReadByte();
			int b2 = fstr.ReadByte();
			int b3 = fstr.ReadByte();

			if (b1 == 0xFF & b2 == 0xFE)
			{
				enc_in = Encoding.Unicode;
				fstr.Seek(2, SeekOrigin.Begin);
			}
			else if(b1 == 0xFE & b2 == 0xFF)
			{
				enc_in = Encoding.BigEndianUnicode;
				fstr.Seek(2, SeekOrigin.Begin);
			}
			else if  (b1 == 0xEF & b2 == 0xBB & b3 == 0xBF)
			{
				// No seek is needed here, because the three bytes already read are exactly the
				// UTF-8 mark.
				enc_in = Encoding.UTF8;
			}
			else
			{
				// With no recognised BOM the file is read as UTF-8, which also reads plain ASCII.
				enc_in = Encoding.UTF8;
				fstr.Seek(0, SeekOrigin.Begin);
			}
		}
		
		/// <summary>
		/// Fills new_c from index left_porcion to porcion - 1 after the caller has moved the kept
		/// chars to the front. At end of stream end_array becomes the first unfilled index,
		/// otherwise it stays at porcion. Example: with only 200 chars left in the file, end_array
		/// becomes 1200.
		/// </summary>
		private int  podgruzka_array(ref Char[] new_c)
		{
			for(int i = left_porcion; i < porcion; i++)
			{
				// ReadChar throws EndOfStreamException at the end of the stream, and that is how
				// the end is found.
				try
				{
					new_c[i] = fpart.ReadChar();
				}
				catch(EndOfStreamException)
				{
					end_array = i;
					break;
				}
			}
			return end_array;
		}

		/// <summary>
		/// True when the first char of str that is not a separator (kind 105) is in the second half
		/// of abc. NextWord passes the lookahead starting at a '.' after a word, so the dot is
		/// skipped. A space is kind 108 and stops the scan, so a dot followed by a space gives
		/// false.
		/// </summary>
		private bool is_sokrash (string str)
		{
            
			int i = 0;
			for(; i < str.Length; i++)
			{
				if( test_symbol(str[i]) != 105)
					break;
			}
			if(i<str.Length)
			{
				Char ch = str[i];
				if(test_symbol(ch) == 102)
					return(true);
				return false ;
			}
			return false;
		}

		/// <summary>
		/// Collects the leading run of sentence-ending chars into razd and skips the separators
		/// (kind 105) after it. Returns true if the lookahead ends there or the next char is kind
		/// 101, CR, tab or LF. A space is kind 108 and is not skipped, so "." followed by " " gives
		/// false.
		/// </summary>
		private bool end_sent (string str, ref string razd)
		{
			int i = 0;
			for(; i < str.Length; i++)
			{
				if(!is_end_senten(str[i]))
					break;
				razd += str[i];
			}
			for(; i < str.Length; i++)
			{
				if (test_symbol(str[i]) != 105)
					break;
			}
			if( i == str.Length )
				return true;
			else if(test_symbol(str[i]) == 101)
				return true;
					
			
			else if( str[i] == '\r' || str[i] == '\t' || str[i] == '\n')
				return true;
			else
				return false;

		}


		/// <summary>
		/// Builds one token from c starting at start_analise, sets vid_new_word to its kind and
		/// start_analise to where the next token begins. previos_symbol_vid is -2 only for the
		/// first char, which lets most cases start a token. Each later char either joins str or
		/// sets break_or_continue, which ends the loop; the char is then left for the next token
		/// unless the branch moved start_analise past it.
		/// </summary>
		private String NextWord (ref Char[] c, ref int start_analise, ref Char b, ref int vid_new_word)
		{
			
			String str = "";
		    
			vid_new_word = -1;

			String new_chars;
    
			int current_analize = start_analise;
    
			int temp;
			int previos_symbol_vid = -2;
			int next_symbol_vid;
    
			Char now_symbol_char;
			char pred = '\0';	// previos symbol;
			Char next_symbol;

			String pr_word = "";

			bool break_or_continue = false;
			

			while(!break_or_continue)
			{
			
				// On the first arrival at the end, what has been collected is returned and
				// end_file is set. start_analise stays at the token start, so later calls walk to
				// the end again and return "\0" with kind 0.
				if (current_analize == end_array)
				{
					
					if(end_file)
					{
						str = "\0";
						vid_new_word = 0;
						break;
					}
					else
					{
						if(str == "")
							vid_new_word = 0;
						
						end_file = true;
						break;
					}
				};

				now_symbol_char = c[current_analize];
				int now_symbol = test_symbol(now_symbol_char);
		

		
				// The last valid char has no successor; -2 marks this for the next_symbol_vid
				// checks.
				if(current_analize == end_array-1)
				{
					next_symbol =  '\0';
					next_symbol_vid = -2;
				}
				else
				{
					next_symbol = c[current_analize + 1];
					next_symbol_vid = test_symbol(next_symbol);
				}

				if(end_array == porcion)
				{	// защита от выхода при подгрузке
					// Reading 500 chars ahead throws once the lookahead would pass the buffer end,
					// and the catch then does the refill. Chars already in str are held in a
					// string, so the move does not disturb them.
					try
					{
						temp=c[current_analize+left_porcion/2];
					}
					catch(IndexOutOfRangeException)
					{
						
						new_chars = new String(c, porcion-left_porcion, left_porcion);
						
						for( int i = 0; i < left_porcion; i++)
						{
							c[i] = new_chars[i];
						}
						end_array = podgruzka_array(ref c);
				
						// Equals current_analize - (porcion - left_porcion): for example 31600
						// becomes 500 - 400 + 500 = 600, which is the same char after the last
						// 1000 chars moved to the front.
						current_analize = (left_porcion/2)-(porcion-current_analize)+left_porcion/2;
						// Keeps the caller's position valid in the shifted buffer.
						start_analise = current_analize;
						
					}
				}
                
				// At most left_porcion/2 (500) chars of lookahead, up to the end of the valid text,
				// are taken for abbreviation, sentence-end and punctuation checks.
				if( (end_array - current_analize) < left_porcion/2)
				{
					temp = end_array - current_analize;
				}
				else
				{
					temp = left_porcion/2;
				}
				String current_analyze_string = new String(c, current_analize, temp);
				
				int j;

				switch( now_symbol)
				{
					// Spaces and control chars other than tab, CR and LF: a run of them is one
					// token of kind 111, and after any other char they end the token.
					case 108:		//space(пробел)

						switch(previos_symbol_vid)
						{
							case -2:
								str += now_symbol_char;
								vid_new_word = 111;
								break;
							case 108:
								str += now_symbol_char;
								vid_new_word = 111;
								break;
							default:
								break_or_continue = true;
								start_analise = current_analize;
								break;
						}
						break;
					// Digits start kind 6. A digit after '.' or ',' continues the number, because
					// case 105 lets those chars in only when a digit follows, so "3.14" stays one
					// token.
					case 103:		//digit(цифры)

						switch (previos_symbol_vid)
						{
							case -2:
								str +=now_symbol_char;
								vid_new_word = 6;
								break;
							case 103:
								str +=now_symbol_char;
								break;
							case 105:
								if( pred == '.' || pred == ',')
								{
									str += now_symbol_char;
								}
								else
								{
									break_or_continue = true;
									start_analise = current_analize;
								}
								break;
							default:
								break_or_continue = true;
								start_analise = current_analize;
								break;
						}

						break;
					// Kind 101 chars start or extend a kind-1 word after kinds 101, 102, -1 or a
					// '-'. The kind 8 branch continues dotted initials: in "A.B." the first '.'
					// makes the token kind 8, and 'B' is kept because another '.' follows it.
					case 101:			// слово
						if(withStar && pred == '*')
						{
							str += now_symbol_char;
							vid_new_word = 1;
						}
						else if( previos_symbol_vid == -2 || previos_symbol_vid == -1 || 
							previos_symbol_vid == 101 || previos_symbol_vid == 102 || pred == '-')
						{
							str += now_symbol_char;
							vid_new_word = 1;
						} 
						else if (vid_new_word == 8 && (pred == '.' || pred == ' ') && next_symbol == '.')
						{
							str += now_symbol_char;
						}
						else
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						break;
					// Chars of the second half of abc start or extend a word like kind 101; after
					// a separator they continue only a word whose last char was '-', or also '*'
					// in star mode.
					case 102:			// апостроф

						switch( previos_symbol_vid)
						{
							case -2:
								str +=now_symbol_char;
								vid_new_word = 1;
								break;
							case -1:
								str +=now_symbol_char;
								break;
							case 101:
								str += now_symbol_char;
								break;
							case 102:
								str += now_symbol_char;
								break;
							// если конец апострофа
							case 105:
								if(withStar)
								{
									if ((pred == '*' || pred == '-') && (vid_new_word == 1 || vid_new_word == 10)) 
									{ 
										str +=now_symbol_char;
									} 
									else
									{
										break_or_continue = true;
										start_analise = current_analize;
									}
								}
								else
								{
									if ((pred == '-') && (vid_new_word == 1 || vid_new_word == 10)) 
									{ 
										str +=now_symbol_char;
										break;
									} 
									else
									{
										break_or_continue = true;
										start_analise = current_analize;
									}
								}
								
								break;
							case 0:
								if( vid_new_word == 10)
									str += now_symbol_char;
								break;
							default: 
								break_or_continue = true;
								start_analise = current_analize;
								break;
						}	
						break;
					// Chars of row 0 of the range table: after a word they are kept and turn it
					// into kind 10; otherwise a run of them that starts a token is kind 13.
					case 0:				// цифры и слова
						if(vid_new_word == 1 || vid_new_word == 10)
						{
							str += now_symbol_char;
							vid_new_word = 10;
						}
						else if ( previos_symbol_vid == -1 || previos_symbol_vid == -2 || vid_new_word == 13)
						{
							str +=now_symbol_char;
							vid_new_word =13;
						}
						else
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						break;
					case -1:			// знаки
				      
						if (previos_symbol_vid==-1 || vid_new_word == 1 || vid_new_word == 10 || previos_symbol_vid == -2)
						{
							str +=now_symbol_char;
							if(vid_new_word != 10)
								vid_new_word = 1;
							break;
						}
				   
						else
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						break;
			   
					// A run of tabs is one token of kind 101.
					case 106: // tab
						if(previos_symbol_vid == now_symbol || previos_symbol_vid == -2)
						{
							vid_new_word = 101;
							str += now_symbol_char;
						}
						else
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						break;
					// CR and LF share kind 107, so "\r\n" and runs of blank lines form one token
					// of kind 100.
					case 107: // enter
						if(previos_symbol_vid == now_symbol || previos_symbol_vid == -2)
						{
							vid_new_word = 100;
							str += now_symbol_char;
						}
						else
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						break;
					// Separators go through an ordered chain of rules: '*' and '-' inside words,
					// abbreviation and sentence-end dots, numbered list marks, initials, decimal
					// points and apostrophes, and finally a punctuation run or a single separator
					// as a token of its own.
					case 105:
                        
						// для тегов
						if(withStar && now_symbol_char == '*')
						{
							if(vid_new_word == 1 || vid_new_word == 10 || previos_symbol_vid == -2)
							{
								str +=  now_symbol_char;
								vid_new_word = 1;
								break;
							}
						}
						if(now_symbol_char == '-' )
						{
							// A hyphen stays in a word only if a char of kind 101, 102 or -1
							// follows it; a trailing hyphen ends the word.
							if( (vid_new_word == 1 || vid_new_word == 10) && 
								(next_symbol_vid == 101 || next_symbol_vid == -1 || next_symbol_vid == 102))
							{
								str += now_symbol_char;
								break;
							}
						}

                      
                      
					    
						if(is_end_senten(now_symbol_char))
						{
							// A '.' right after a word whose lookahead passes is_sokrash is taken
							// into the word as kind 4 and consumed, so the next token starts after
							// it.
							if(vid_new_word == 1)
								if(now_symbol_char == '.' && is_sokrash(current_analyze_string))
								{
									// если само сможенное сокращение
									// быть в конце слова не может!!!!!
									str+='.';
									vid_new_word = 4;
									break_or_continue = true;
									// change start_analise;
									start_analise = current_analize+1 ;
									break;
								}
							// A token that starts with sentence-ending chars takes the whole run
							// as kind 5 and skips past it: for "...\n" it returns "..." and the
							// next token starts at the line break.
							if(previos_symbol_vid == -2 && end_sent(current_analyze_string,  ref pr_word))
							{
								str = pr_word;
								vid_new_word = 5;
								break_or_continue = true;
								// change start_analise;
								start_analise = current_analize + pr_word.Length;
								break;

							}
						}

				        
						// обработка отдельных знаков для сабтитров
						
						if(vid_new_word == 6 && now_symbol_char == ')')
						{
							// help points at the char just before the number: in "\n12)" it is the
							// '\n', so "12)" becomes kind 7. At the start of the buffer help is
							// clamped to 0.
							int help = current_analize-str.Length-1;
							if(  help < 0 )
								help = 0;
							if( c[help] == '\t' ||  c[help] == '\n' ||  c[help] == ' ')
							{
								str+=now_symbol_char;
								vid_new_word = 7;   // отдельный знак
								break_or_continue = true;				    
								// change start_analise;
								start_analise = current_analize+1;
								break;
							}
				
						}
						// обработка отдельных знаков для сабтитров
						if(vid_new_word == 6 &&  now_symbol_char == '.' && next_symbol == ' ')
						{
							// Same rule for "12. " after a tab or line break; here help must be
							// above 0, so a number at the very start of the buffer is not matched.
							int help = current_analize-str.Length-1;
							if(help > 0)
								if( c[help] == '\t' || c[help] == '\n')
								{
									str+=now_symbol_char;
									vid_new_word = 7;   // отдельный знак
									break_or_continue = true;				    
									// change start_analise;
									start_analise = current_analize+1;
									break;
								}
						}

						if(previos_symbol_vid == -2 || vid_new_word == 102)
						{
							if(now_symbol_char == ' ')
							{
								str+=now_symbol_char;
								vid_new_word = 102;
								break;
							}
						}

						if(now_symbol_char == ' ' && vid_new_word == 8 && str.Length < 3 && next_symbol_vid == 101)
						{
							str+=now_symbol_char;
						}
						else if( now_symbol_char == '.' && str.Length == 1 && vid_new_word == 1 && previos_symbol_vid == 101)
						{
							str+=now_symbol_char;
							vid_new_word = 8; // то есть появилось сокращение типа P.
						}
						else if( vid_new_word == 8 && (now_symbol_char == '.') && previos_symbol_vid == 101)
						{
							str+=now_symbol_char;
							break_or_continue = true;
							start_analise = current_analize+1;
						}
						else if( vid_new_word == 8 && now_symbol == 105)
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						else if( (now_symbol_char == '.' ||  now_symbol_char == ',') && vid_new_word == 6 && next_symbol_vid == 103)
						{
							str +=  now_symbol_char;
						}
						else if( (is_apostrof(now_symbol_char) && previos_symbol_vid != -2) 
							&& (previos_symbol_vid == 101 || previos_symbol_vid == 102 || previos_symbol_vid == -1) &&  
							(next_symbol_vid ==101 || next_symbol_vid == 102 || next_symbol_vid == -1))
						{
							// Stored as kind 102, so the following char sees an apostrophe-like
							// predecessor and continues the word.
							now_symbol = 102;
							str += now_symbol_char;
						}
						else if(previos_symbol_vid == -2 && vid_new_word != 5)
						{
							// At the start of a token, a run of punctuation marks is taken from
							// the lookahead as kind 3 and consumed whole.
							if(is_znak_prepinaniya(now_symbol_char))     
							{
								j = 1;
								str += now_symbol_char;
								vid_new_word = 3;	// то есть начинается не со слова
								while( j < current_analyze_string.Length)
								{
									if(is_znak_prepinaniya(current_analyze_string[j]))
									{
										str +=current_analyze_string[j];
										j++;
										continue;
									}
									else
									{
										break_or_continue = true;
										start_analise = current_analize+str.Length;
										break;
									}
								} 
								// A run that lasts to the end of the lookahead ends the token too.
								break_or_continue = true;
								start_analise = current_analize+str.Length;
							}
							else
							{
								// Any other separator that starts a token makes it kind 105.
								str +=now_symbol_char;
								if(now_symbol == 105)
									vid_new_word = 105;
								else
									vid_new_word = from_diapazon(now_symbol_char)+10;
							}
						}
						else
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						break;
					default:
						if(previos_symbol_vid==now_symbol||previos_symbol_vid== -2)
						{
							str +=now_symbol_char;
							if(now_symbol == 105)
								vid_new_word = 105;
							else
								vid_new_word = from_diapazon(now_symbol_char)+10;
						}
						else
						{
							break_or_continue = true;
							start_analise = current_analize;
						}
						break;
				}

				// сдвигаемся и чтобы луп проходился сначала
				previos_symbol_vid = now_symbol;
				pred = now_symbol_char;
				current_analize++;
			}
			return(str);

		}

		private int from_diapazon(char a)
		{
			int result = -1;
			for(int i = 0; i<diapazons.GetLength(0); i++)
			{
				if(a >= diapazons[i,0] && a < diapazons[i,1])
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the 31-row range table; test_symbol uses a row index as the char kind, and
		/// NextWord adds 10 to it for the token kinds of the default case.
		/// </summary>
		private void InitDiapazon(ref Char[,] diapazon)
		{
			diapazon = new Char [31,2];

			diapazon[0,0]='\u0300';
			diapazon[0,1]='\u036F';
      
			diapazon[1,0]='\u2070';
			diapazon[1,1]='\u209F';
      
			diapazon[2,0]='\u20A0';
			diapazon[2,1]='\u20CF';

			diapazon[3,0]='\u20D0';
			diapazon[3,1]='\u20FF';
     
			diapazon[4,0]='\u2100';
			diapazon[4,1]='\u214F';
      
			diapazon[5,0]='\u2150';
			diapazon[5,1]='\u218F';
      
			diapazon[6,0]='\u2190';
			diapazon[6,1]='\u21FF';
      
			diapazon[7,0]='\u2200';
			diapazon[7,1]='\u22FF';
      
			diapazon[8,0]='\u2300';
			diapazon[8,1]='\u23FF';
      
			diapazon[9,0]='\u2400';
			diapazon[9,1]='\u243F';
      
			diapazon[10, 0]='\u2440';
			diapazon[10, 1]='\u245F';
      
			diapazon[11, 0]='\u2460';
			diapazon[11, 1]='\u24FF';
      
			diapazon[12, 0]='\u2500';
			diapazon[12, 1]='\u257F';
      
			diapazon[13, 0]='\u2580';
			diapazon[13, 1]='\u259F';

			diapazon[14, 0]='\u25A0';
			diapazon[14, 1]='\u25FF';

			diapazon[15, 0]='\u2600';
			diapazon[15, 1]='\u26FF';

			diapazon[16, 0]='\u2700';
			diapazon[16, 1]='\u27BF';

			diapazon[17, 0]='\u2800';
			diapazon[17, 1]='\u28FF';
      
			diapazon[18, 0]='\u2E80';
			diapazon[18, 1]='\u2EFF';
      
			diapazon[19, 0]='\u2F00';
			diapazon[19, 1]='\u2FDF';
      
			diapazon[20, 0]='\u2FF0';
			diapazon[20, 1]='\u2FFF';
      
			diapazon[21, 0]='\u3000';
			diapazon[21, 1]='\u303F';
      
			diapazon[22, 0]='\u3200';
			diapazon[22, 1]='\u9FFF';

			diapazon[23, 0]='\uFB00';
			diapazon[23, 1]='\uFB4F';
      
			diapazon[24, 0]='\uFB50';
			diapazon[24, 1]='\uFDFF';
      
			diapazon[25, 0]='\uFE20';
			diapazon[25, 1]='\uFE2F';
      
			diapazon[26, 0]='\uFE30';
			diapazon[26, 1]='\uFE4F';
      
			diapazon[27, 0]='\uFE50';
			diapazon[27, 1]='\uFE6F';
      
			diapazon[28, 0]='\uFE70';
			diapazon[28, 1]='\uFEFF';

			diapazon[29, 0]='\uFF00';
			diapazon[29, 1]='\uFFEF';
      
			diapazon[30, 0]='\uFFF0';
			diapazon[30, 1]='\uFFFF';
		}

		// проверка знака на знак апострофа
		private bool is_apostrof(Char c)
		{
			bool result = false;
			for(int i = 0; i < apostrof.Length; i++)
			{
				if(c == apostrof[i])
				{
					result = true;
					break;
				}
			}
			return result;
		}

		// проверка знака на знак препинания
		private bool is_znak_prepinaniya(Char c)
		{
			bool result = false;
			for(int i = 0; i < znak_prepinaniya.Length; i++)
			{
				if(c == znak_prepinaniya[i])
				{
					result = true;
					break;
				}
			}
			return result;
		}

		// проверка знака на знак завершения
		private bool is_end_senten(Char c)
		{
			bool result = false;
			for(int i = 0; i < end_sentence.Length; i++)
			{
				if(c == end_sentence[i])
				{
					result = true;
					break;
				}
			}
			return result;
		}

		//-------------------------------------------

		private bool end_file= false;
	
		/// <summary>
		/// Returns the next token in word and its kind. gl_pos receives the sum of the lengths of
		/// all tokens returned before, which is the token's offset when tokens follow each other
		/// without gaps; the "\0" end marker also adds 1.
		/// </summary>
		public int GetNextWord( ref String word, ref long gl_pos)
		{
			int vid_n_w = 0;
			word = NextWord(ref current_part, ref position, ref b,ref vid_n_w);
			gl_pos = global_position;
			global_position += word.Length;
			// проверка на адекватность
			if (vid_n_w == 1)
			{
				int vid;
				for(int i = 0; i < word.Length; i++)
				{
					vid = test_symbol(word[i]);
					if( vid != 102 && vid != 101 && !is_apostrof(word[i]) && word[i] != '-' && word[i] != '\u00AC')    
					{
						if( vid == 0)
						{
							vid_n_w = 10;
						}
						else
						{
							vid_n_w = 2;
							break;
						}
					}
				}
			}
			return vid_n_w;
		}

		/// <summary>
		/// Running char count of the tokens already returned; Dispose resets it.
		/// </summary>
		private long global_position = 0;

		



		
		//-------------------------------------------

		// возвращает вид символа
		private int test_symbol(Char ch)
		{
			int result = -1;
			for(int i = 0; i < abc.Length; i++)
			{
				if(ch == abc[i])
				{
					if(i < abc.Length/2)
						result = 101;
					else
						result = 102;
					break;
				}
			}
			
			// отдельно обрабатываем разделители
			
			for(int i = 0; i < separator.Length;i++)
			{
				if(ch == separator[i][0])
				{
					result = 105;
					break;
				}
			}

			// отдельно обрабатываем знаки
			if((ch >= '\u2000') && (ch <= '\u206F') )
			{
				result = 105;
				return(result);
			}
			// отдельно обрабатываем управляющие знаки    
			if(ch == Convert.ToChar(9))
			{
				result = 106;
				return(result);
			}
			if(ch == Convert.ToChar(10) || ch == Convert.ToChar(13))
			{
				result = 107;
				return(result);
			}        
			if((ch >= Convert.ToChar(0)) && (ch <= Convert.ToChar(32)))
			{
				result = 108;
				return(result);
			}
     
			// отдельно обрабатываем числа

			for(int i = 0; i < cifra.Length; i++)
			{
				if(ch == cifra[i])
				{
					result = 103;
					break;
				}
			}

			// обрабатываем еще отдельные диапазоны

			if(result == -1)
				result = from_diapazon(ch);
		
			return(result);
		}
 
	}
}
