namespace RalraRo.Ldap
{
	/// <summary>
	/// Lets a collection tell the items it owns that it has been removed.
	/// </summary>
	internal interface ILdapCollectionItem
	{
		void OnParentDeleted();
	}
}
