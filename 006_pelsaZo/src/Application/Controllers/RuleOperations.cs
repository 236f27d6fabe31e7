namespace pelsaZo.Application.Controllers
{
	/// <summary>
	/// Defines all the valid rule operations SF needs. The entry value should be same
	/// as the keyword we use in config file (Except for Minus
	/// We use Subtraction & GreaterThanEqualTo in our current project. This will be a generic one)
	/// </summary>
	public enum RuleOperations
	{
		// Existing Operations
		NotNull, IsNull, In, NotIn, Equals, NotEquals, LessThen, LessThenEqual,
		/// <summary>
		/// Operations are matched by name, so renaming or respelling a member such as LessThen or
		/// GreaterThen breaks every rule that uses the old keyword.
		/// </summary>
		GreaterThen, GreaterThenEqual, Like, NotLike, Minus
	}
}
