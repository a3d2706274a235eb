namespace mfdb
{
	/// <summary>
	/// Pairs a data pointer with its block count.
	/// </summary>
	public struct hashpoint
	{
		public int HashPointer;	//데이타 포인터 주소
		public ushort qty;  //데이타 블록 갯수
	}

	public struct listpoint
	{
		public int HashPointer;	//데이타 포인터 주소
		public int Length;		//데이터 블럭 크기
	}

	public struct PartClassInfo
	{
		public short type;		// 품사 분류 : 형태분류
		public byte part;		// 품사 분류 : 품사분류
		public ushort qty;		// 관련 어휘의 수
	}

	public struct hashpointmrph
	{
		public int HashPointer;	//데이타 포인터 주소
		public ushort qty;  //데이타 블록 갯수
		public ushort Length;   //데이터 블럭 당 크기
	}
}
