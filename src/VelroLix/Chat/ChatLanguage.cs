namespace VelroLix.Chat {
	/// <summary>
	/// Chat message languages
	/// </summary>
	[System.Flags]
	[System.Serializable]
	public enum ChatLanguage {
		/// <summary>
		/// Flags enum: All is zero, so it matches with no language bits set; RU and EN combine as
		/// 3.
		/// </summary>
		All = 0,
		RU = 1,
		EN = 2,
	}
	
}
