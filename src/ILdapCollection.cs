/*
 * Lets a collection drop a deleted item; EntryCollectionImpl removes it from its entry list.
 */
using System.Security;

namespace RalraRo.Ldap
{
	internal interface ILdapCollection
	{
		void OnItemDeleted(ILdapCollectionItem item);
	}
}
