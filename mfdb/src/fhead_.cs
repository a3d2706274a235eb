namespace mfdb
{
	public struct fhead_
	{
		//파일 헤더
		public int sign;    // 헤더 식별자
		public int VersionPart1;   //파일 버전
		public int VersionPart2;   //파일 버전
		public int VersionPart3;   //파일 버전
		public int VersionPart4;   //파일 버전
		/// <summary>
		/// The header fields are read in their declared order, so moving or removing one changes
		/// where every later field is read from.
		/// </summary>
		public int fsize;
		public int root;    //루트 노드
		public int tsize;   //테이블 크기
		public int HashSize;
		public int DataOffset;
		public int Reserved03;
		public int Reserved04;
		public int Reserved05;
		public int Reserved06;
		public int Reserved07;
		public int Reserved08;
		public int Reserved09;
		public int Reserved10;
		public int Reserved11;
		public int Reserved12;
		public int Reserved13;
		public int Reserved14;

		//CDataDB, CMDataDB member
		public ushort qty;   // 항목 수
		/// <summary>
		/// The index of the key column within each record's field list, and of its type in atype.
		/// </summary>
		public ushort index;	// 카테고리

		public int lang_id;

		public int cntletter;   // letter count
		public char[] Date;
		public char[] cletter;   // capital letters
		public char[] sletter;   // small letters
	}
}
