/*
 * Declares static bindings to native functions in the C runtime, KERNEL32, WLDAP32, MSI and
 * ADVAPI32. Strings cross as ushort pointers to null-terminated UTF-16 buffers that the caller
 * owns, such as those from Marshal.StringToHGlobalUni in Client.Search. The LDAP bindings carry
 * the search path: ldap_search_ext_sW fills an ldapmsg, ldap_first_entry and ldap_next_entry walk
 * its entries for EntryCollectionImpl, and ldap_msgfree releases it when a search fails.
 * PreserveSig keeps each signature exactly as declared, so native result codes reach callers
 * unchanged, and SuppressUnmanagedCodeSecurity skips the runtime's per-call permission stack walk.
 */
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Has no fields and only static extern methods, so it keeps no state of its own between calls.
/// </summary>
internal class Module
{
	/// <summary>
	/// C runtime calls use Cdecl, so the caller cleans up the stack; the DLL entry point,
	/// _CxxThrowException and the kernel and installer calls are stdcall and use Winapi.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "_DllMainCRTStartup", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int _DllMainCRTStartup(void* instance, uint reason, void* reserved);

	/// <summary>
	/// Suspends the calling thread for the given milliseconds; zero gives up the rest of the
	/// current time slice.
	/// </summary>
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "Sleep", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Sleep(uint milliseconds);

	/// <summary>
	/// Atomically stores value into the int that target points to and returns the value that was
	/// there before.
	/// </summary>
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "InterlockedExchange", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int InterlockedExchange(int* target, int value);

	/// <summary>
	/// Returns the operating system's id for the calling thread, which is not the managed thread
	/// id.
	/// </summary>
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "GetCurrentThreadId", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint GetCurrentThreadId();

	/// <summary>
	/// Maps an LDAP result code to a wide-string message; the returned pointer belongs to the
	/// library and is not freed by the caller.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_err2stringW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort* ldap_err2stringW(uint err);

	/// <summary>
	/// C++ exception runtime helper that takes the frame buffer filled by
	/// __CxxRegisterExceptionObject and a rethrow flag.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxUnregisterExceptionObject", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* frameInfo, int rethrow);

	/// <summary>
	/// Raises a native C++ exception from an object pointer and its throw description; control does
	/// not return normally.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "_CxxThrowException", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

	/// <summary>
	/// Records the current exception into the frameInfo buffer, which is later handed to
	/// __CxxUnregisterExceptionObject.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxRegisterExceptionObject", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* frameInfo);

	/// <summary>
	/// Allocates size bytes from the C runtime heap. Client.Search sizes its attribute array as
	/// (count + 1) pointers, so three names need four slots, 16 bytes in a 32-bit process.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??2@YAPAXI@Z", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint size);

	/// <summary>
	/// Returns the size in bytes of the frame buffer that __CxxRegisterExceptionObject expects.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxQueryExceptionSize", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int __CxxQueryExceptionSize();

	/// <summary>
	/// Reports nonzero when the exception described by exceptionPointers is a rethrow of one
	/// already in flight.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxDetectRethrow", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxDetectRethrow(void* exceptionPointers);

	/// <summary>
	/// Tests whether the current C++ exception matches the given catch type and adjectives;
	/// buildCatchObject controls whether the catch object is built.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxExceptionFilter", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* buildCatchObject);

	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??3@YAXPAX@Z", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* block);

	/// <summary>
	/// Copies source including its terminator, so the destination must hold wcslen(source) + 1
	/// units: "abc" needs 4, or 8 bytes.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcscpy", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort* wcscpy(ushort* destination, ushort* source);

	/// <summary>
	/// Counts UTF-16 units before the terminator, excluding it; "abc" gives 3 and an empty string
	/// gives 0.
	/// </summary>
	[DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcslen", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint wcslen(ushort* str);

	/// <summary>
	/// Writes a component's installed path into pathBuffer; bufferSize goes in as the capacity in
	/// characters and comes back updated, and the int result is an install state, not a Win32
	/// error.
	/// </summary>
	[DllImport("MSI.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "MsiGetComponentPathW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int MsiGetComponentPathW(ushort* product, ushort* component, ushort* pathBuffer, uint* bufferSize);

	/// <summary>
	/// Reads the calling thread's last-error value, which only means something straight after the
	/// failing native call on the same thread.
	/// </summary>
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "GetLastError", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint GetLastError();

	/// <summary>
	/// Acquires a cryptographic provider handle into p0, with p1 the container name, p2 the
	/// provider name, p3 the provider type and p4 the flags; nonzero means success.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptAcquireContextW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CryptAcquireContextW(uint* p0, ushort* p1, ushort* p2, uint p3, uint p4);

	/// <summary>
	/// Frees a result message. Client.Search calls it when a search fails, because a failed call
	/// can still hand back a message.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_msgfree", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_msgfree(ldapmsg* res);

	/// <summary>
	/// Binds synchronously with a DN and password; returns an LDAP result code, 0 on success.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_simple_bind_sW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_simple_bind_sW(ldap* ld, ushort* dn, ushort* passwd);

	/// <summary>
	/// Sets a session option; invalue points to a value whose type depends on the option id.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_set_optionW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_set_optionW(ldap* ld, int option, void* invalue);

	/// <summary>
	/// Creates a session handle for a host and port without contacting the server; returns null on
	/// failure.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_initW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ldap* ldap_initW(ushort* hostName, uint portNumber);

	/// <summary>
	/// Like ldap_initW, but a nonzero secure value asks for an SSL session.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_sslinitW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ldap* ldap_sslinitW(ushort* hostName, uint portNumber, int secure);

	/// <summary>
	/// Reads a session option into outvalue, whose type depends on the option id.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_get_optionW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_get_optionW(ldap* ld, int option, void* outvalue);

	/// <summary>
	/// Ends the session and frees the handle, which must not be used afterwards.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_unbind", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_unbind(ldap* ld);

	/// <summary>
	/// Applies a null-terminated array of ldapmodW pointers to the entry at dn, synchronously.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_modify_sW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_modify_sW(ldap* ld, ushort* dn, ldapmodW** mods);

	/// <summary>
	/// Frees strings the library allocated, such as those returned by ldap_get_dnW and the
	/// attribute iteration calls.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_memfreeW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ldap_memfreeW(ushort* block);

	/// <summary>
	/// Returns the DN of an entry inside a result message; the string is released with
	/// ldap_memfreeW.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_get_dnW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort* ldap_get_dnW(ldap* ld, ldapmsg* entry);

	/// <summary>
	/// Deletes the entry at dn synchronously and returns an LDAP result code.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_delete_sW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_delete_sW(ldap* ld, ushort* dn);

	/// <summary>
	/// Renames or moves an entry; a null newParent keeps the current parent, and a nonzero
	/// deleteOldRdn removes the old RDN value from the entry.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_rename_ext_sW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_rename_ext_sW(ldap* ld, ushort* dn, ushort* newRdn, ushort* newParent, int deleteOldRdn, ldapcontrolW** serverControls, ldapcontrolW** clientControls);

	/// <summary>
	/// Frees a null-terminated string array, such as one returned by ldap_explode_dnW.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_value_freeW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_value_freeW(ushort** vals);

	/// <summary>
	/// Splits a DN into a null-terminated array of components; a nonzero notypes drops the type
	/// prefixes, so "cn=a,dc=b" yields "a" and "b".
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_explode_dnW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort** ldap_explode_dnW(ushort* dn, uint notypes);

	/// <summary>
	/// Returns how many entries a result chain holds, without building any entry objects.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_count_entries", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_count_entries(ldap* ld, ldapmsg* res);

	/// <summary>
	/// Returns the entry after the given one, or null after the last, which is where the loop in
	/// EntryCollectionImpl stops.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_next_entry", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ldapmsg* ldap_next_entry(ldap* ld, ldapmsg* entry);

	/// <summary>
	/// Returns the first entry of a result, or null when the search matched nothing, which leaves
	/// the collection empty.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_first_entry", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ldapmsg* ldap_first_entry(ldap* ld, ldapmsg* res);

	/// <summary>
	/// Client.Search passes scope as Base 0, OneLevel 1 or SubTree 2, null attrs for every
	/// attribute, a null timeout for no limit and sizeLimit 0 for none; a result of 4 (size limit
	/// exceeded) still carries the entries.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_search_ext_sW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_search_ext_sW(ldap* ld, ushort* @base, uint scope, ushort* filter, ushort** attrs, uint attrsonly, ldapcontrolW** serverControls, ldapcontrolW** clientControls, l_timeval* timeout, uint sizeLimit, ldapmsg** res);

	/// <summary>
	/// Searches with a timeout but with no controls and no size limit argument.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_search_stW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_search_stW(ldap* ld, ushort* @base, uint scope, ushort* filter, ushort** attrs, uint attrsonly, l_timeval* timeout, ldapmsg** res);

	/// <summary>
	/// Adds a new entry at dn built from a null-terminated array of ldapmodW pointers.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_add_sW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_add_sW(ldap* ld, ushort* dn, ldapmodW** attrs);

	/// <summary>
	/// Releases a provider handle from CryptAcquireContextW; the p1 flags are reserved and must be
	/// zero.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptReleaseContext", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int CryptReleaseContext(uint p0, uint p1);

	/// <summary>
	/// Destroys a key handle, such as one from CryptImportKey.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptDestroyKey", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int CryptDestroyKey(uint p0);

	/// <summary>
	/// Destroys a hash handle from CryptCreateHash.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptDestroyHash", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int CryptDestroyHash(uint p0);

	/// <summary>
	/// Checks the signature bytes in p1 (p2 long) against hash p0 using public key p3; nonzero
	/// means the signature matched.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptVerifySignatureW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CryptVerifySignatureW(uint p0, byte* p1, uint p2, uint p3, ushort* p4, uint p5);

	/// <summary>
	/// Adds p2 bytes from p1 to hash p0; repeated calls hash the data in order.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptHashData", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CryptHashData(uint p0, byte* p1, uint p2, uint p3);

	/// <summary>
	/// Creates a hash handle in p4 from provider p0 and algorithm id p1; p2 is a key handle only
	/// for keyed algorithms.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptCreateHash", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CryptCreateHash(uint p0, uint p1, uint p2, uint p3, uint* p4);

	/// <summary>
	/// Imports the key blob in p1 (p2 bytes long) into provider p0 and writes the new key handle to
	/// p5.
	/// </summary>
	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "CryptImportKey", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CryptImportKey(uint p0, byte* p1, uint p2, uint p3, uint p4, uint* p5);

	/// <summary>
	/// Like ldap_modify_sW, but also takes null-terminated server and client control arrays.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_modify_ext_sW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_modify_ext_sW(ldap* ld, ushort* dn, ldapmodW** mods, ldapcontrolW** serverControls, ldapcontrolW** clientControls);

	/// <summary>
	/// Frees a berval array returned by ldap_get_values_lenW.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_value_free_len", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ldap_value_free_len(berval** vals);

	/// <summary>
	/// Returns an attribute's values as length-counted binary, keeping bytes that a wide string
	/// could not hold; null when the attribute is absent.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_get_values_lenW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern berval** ldap_get_values_lenW(ldap* ld, ldapmsg* entry, ushort* attr);

	/// <summary>
	/// Releases the iterator from ldap_first_attributeW; freeBuffer is 0 for that iterator.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ber_free", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ber_free(berelement* ber, int freeBuffer);

	/// <summary>
	/// Returns the next attribute name, or null at the end; each name is freed with ldap_memfreeW.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_next_attributeW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort* ldap_next_attributeW(ldap* ld, ldapmsg* entry, berelement* ber);

	/// <summary>
	/// Returns the first attribute name and writes an iterator into ber, which then goes to
	/// ldap_next_attributeW and finally to ber_free.
	/// </summary>
	[DllImport("WLDAP32.dll", CallingConvention = CallingConvention.Winapi, EntryPoint = "ldap_first_attributeW", CharSet = CharSet.None)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort* ldap_first_attributeW(ldap* ld, ldapmsg* entry, berelement** ber);
}
