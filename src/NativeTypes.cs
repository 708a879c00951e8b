/// <summary>
/// The native types that Module's directory and C runtime entry points take. The handles are
/// opaque and only passed back to the library; the rest follow Windows' layouts.
/// </summary>
internal struct ldap {}

internal struct ldapmsg {}

internal struct berelement {}

internal struct ldapcontrolW {}

internal struct _s__ThrowInfo {}

/// <summary>
/// A length-counted value; the length is 32 bits wide as in Windows' berval.
/// </summary>
internal unsafe struct berval
{
	public uint		bv_len;
	public sbyte*	bv_val;
}

/// <summary>
/// One change of a modify request; mod_vals is the length-counted member of the native union,
/// so mod_op must carry LDAP_MOD_BVALUES.
/// </summary>
internal unsafe struct ldapmodW
{
	public uint		mod_op;
	public ushort*	mod_type;
	public berval**	mod_vals;
}

internal struct l_timeval
{
	public int		tv_sec;
	public int		tv_usec;
}
