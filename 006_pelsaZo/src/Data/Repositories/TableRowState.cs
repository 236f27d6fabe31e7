namespace pelsaZo.Data.Repositories {
	/// <summary>
	/// Tracks whether a row must be inserted, left alone or updated on save.
	/// </summary>
	public enum TableRowState {
		/// <summary> New values are added via insert </summary>
		New,
		/// <summary> Original values are unchanged values from the database </summary>
		Original,
		/// <summary> Updated values are changed values not yet in the database </summary>
		Updated,
		/// <summary> Unchanged is the state after AcceptChanges, the same as Original </summary>
		Unchanged = Original
	}
}
