/*
 * Declares managed views of Shell32 automation interfaces so .NET code can call shell folder,
 * item, verb and collection objects through COM interop. Each interface is ComImport with a fixed
 * Guid, so casting a COM object to one makes the runtime query for that IID and then forward each
 * call through the vtable in declaration order. The DispIds keep late-bound IDispatch calls aimed
 * at the same members. Typical flow by signature: a Folder3 yields FolderItems through Items or a
 * FolderItem through ParseName, items and collections expose FolderItemVerbs, and each
 * FolderItemVerb offers DoIt. None of these types hold state of their own; all state lives in the
 * COM objects behind them.
 */
namespace Shell32 {

    /// <summary>
    /// The Guid is the IID the runtime asks for when a COM object is cast to Folder3; if the object
    /// does not answer to it, the cast throws InvalidCastException. DefaultMember names Title,
    /// which carries DispId 0, so default-member access and the type library agree on one property.
    /// FDual means calls go through the vtable, so slot order follows the member order below.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("A7AE5F64-C4D7-4D7F-9307-4D24EE54B841")]
    [System.Reflection.DefaultMemberAttribute("Title")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    public interface Folder3 : Shell32.Folder2 {
        
        /// <summary>
        /// DispId 0 is the standard DISPID_VALUE, making Title the default property for late-bound
        /// callers. The BSTR it returns is turned into a managed string, and the marshaler frees
        /// the native copy.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        string Title {
            // The accessor carries the same DispId as the property because the getter method, not
            // the property, is what the runtime actually binds and calls.
            [System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Comes back as a bare IDispatch wrapped in an object, with no typed interface. To call
        /// anything on it, cast it to a known ComImport interface or use late binding.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743809)]
        object Application {
            [System.Runtime.InteropServices.DispId(1610743809)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Parent is also untyped IDispatch, while ParentFolder below returns a typed Folder. Use
        /// ParentFolder when typed members are needed.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743810)]
        object Parent {
            [System.Runtime.InteropServices.DispId(1610743810)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// UnmanagedType.Interface makes the marshaler wrap the returned pointer as Shell32.Folder.
        /// A null pointer from the COM side arrives here as a null reference.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743811)]
        Shell32.Folder ParentFolder {
            [System.Runtime.InteropServices.DispId(1610743811)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Returns the folder's item collection as FolderItems. A foreach over it goes through that
        /// interface's GetEnumerator, which is DispId -4.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743812)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        Shell32.FolderItems Items();

        /// <summary>
        /// bName is passed in as a BSTR and the matching item comes back as a FolderItem interface.
        /// A null interface pointer marshals to null, so check the result before using it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743813)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        Shell32.FolderItem ParseName([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bName);

        /// <summary>
        /// vOptions is marked Optional and marshals as a VARIANT. Passing Type.Missing leaves it
        /// unset on the COM side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743814)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void NewFolder([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bName, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vOptions);

        /// <summary>
        /// vItem is a VARIANT, so a string goes over as VT_BSTR and a COM wrapper goes over as an
        /// interface pointer. Which kinds of value the shell accepts, and what vOptions means, are
        /// decided on the COM side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743815)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MoveHere([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vItem, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vOptions);

        /// <summary>
        /// Takes the same argument shapes as MoveHere, with vItem and an optional vOptions both
        /// marshalled as VARIANTs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743816)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CopyHere([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vItem, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vOptions);

        /// <summary>
        /// iColumn goes by value as a 32-bit int and vItem as a VARIANT. The text of the detail
        /// comes back as a BSTR that is converted to a string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743817)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string GetDetailsOf([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vItem, [System.Runtime.InteropServices.In()] int iColumn);
        
        /// <summary>
        /// Exposes the folder itself as a FolderItem, which links the folder side of this API to
        /// the item side such as Verbs and InvokeVerb.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809344)]
        Shell32.FolderItem Self {
            [System.Runtime.InteropServices.DispId(1610809344)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Returned as a raw int with no enum in this code, so callers must interpret the values
        /// themselves.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809345)]
        int OfflineStatus {
            [System.Runtime.InteropServices.DispId(1610809345)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Like every method here without PreserveSig, a failing HRESULT from this call is thrown
        /// as an exception, usually a COMException, rather than returned.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809346)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Synchronize();
        
        /// <summary>
        /// By default a bool in a COM interface method marshals as VARIANT_BOOL, where -1 means
        /// true and 0 means false, and it is converted to a managed bool here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        bool HaveToShowWebViewBarricade {
            [System.Runtime.InteropServices.DispId(1)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Takes no arguments and returns nothing, so its only observable outcome is success or an
        /// exception raised from the HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809348)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DismissedWebViewBarricade();
        
        /// <summary>
        /// This is the only property on Folder3 that has a setter. The getter and the setter share
        /// DispId 2, so late-bound reads and writes reach the same member.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        bool ShowWebViewBarricade {
            [System.Runtime.InteropServices.DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;

            // [param: In] marshals the value toward the COM object only; nothing is copied back to
            // the caller.
            [System.Runtime.InteropServices.DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
    }

    /// <summary>
    /// Only Verbs and InvokeVerb are declared, so they take the first vtable slots after IDispatch
    /// in this order. Adding or reordering members changes which native slot each call reaches.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Reflection.DefaultMemberAttribute("Name")]
    public interface FolderItem {

        /// <summary>
        /// Returns the verbs available on this item as a FolderItemVerbs collection, which can be
        /// enumerated or indexed through Item.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743823)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        Shell32.FolderItemVerbs Verbs();

        /// <summary>
        /// vVerb is optional and marshals as a VARIANT. A string goes as VT_BSTR and a
        /// FolderItemVerb goes as an interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743824)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InvokeVerb([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vVerb);
    }

    /// <summary>
    /// FolderItem2 has its own IID, so casting a FolderItem wrapper to it makes the runtime query
    /// again, and the cast throws if the object lacks this interface.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("EDC817AA-92B8-11D1-B075-00C04FC33AA5")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Reflection.DefaultMemberAttribute("Name")]
    public interface FolderItem2 : Shell32.FolderItem {

        /// <summary>
        /// ComImport interfaces don't get their base members in their own vtable. The new
        /// redeclarations put Verbs and InvokeVerb first, in the base order and with the base
        /// DispIds, so the added members land in the following slots.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743823)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new Shell32.FolderItemVerbs Verbs();

        [System.Runtime.InteropServices.DispId(1610743824)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void InvokeVerb([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vVerb);
        
        /// <summary>
        /// This extends InvokeVerb with a second optional VARIANT, vArgs. Either argument can be
        /// left as Type.Missing.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809344)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InvokeVerbEx([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vVerb, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vArgs);

        /// <summary>
        /// The VARIANT result becomes whatever managed type matches its variant type, such as a
        /// string, a number or a DateTime, and an empty VARIANT becomes null. Callers should test
        /// the runtime type before casting.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809345)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        object ExtendedProperty([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPropName);
    }

    /// <summary>
    /// DefaultMember Name matches the Name property at DispId 0, so the verb's name is its default
    /// value for late-bound access.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("08EC3E00-50B0-11CF-960C-0080C7F4EE85")]
    [System.Reflection.DefaultMemberAttribute("Name")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    public interface FolderItemVerb {
        
        /// <summary>
        /// Untyped IDispatch, like the Application properties on the other interfaces here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        object Application {
            [System.Runtime.InteropServices.DispId(1610743808)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743809)]
        object Parent {
            [System.Runtime.InteropServices.DispId(1610743809)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// DispId 0 makes Name the verb's default property. The BSTR is converted to a string and
        /// then released.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        string Name {
            [System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Invokes this verb on the object it was obtained from. Any failure surfaces as an
        /// exception from the HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743811)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DoIt();
    }

    /// <summary>
    /// Inherits IEnumerable so foreach works. GetEnumerator is redeclared below because the
    /// inherited IEnumerable member would not occupy a slot in this COM vtable.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("1F8352C0-50B0-11CF-960C-0080C7F4EE85")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface FolderItemVerbs : System.Collections.IEnumerable {
        
        /// <summary>
        /// The number of verbs in the collection, read fresh from the COM object on each access.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        int Count {
            [System.Runtime.InteropServices.DispId(1610743808)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743809)]
        object Application {
            [System.Runtime.InteropServices.DispId(1610743809)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743810)]
        object Parent {
            [System.Runtime.InteropServices.DispId(1610743810)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// index is an optional VARIANT, so an int goes over as VT_I4. Which index forms the
        /// collection accepts is decided on the COM side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743811)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        Shell32.FolderItemVerb Item([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);

        /// <summary>
        /// DispId -4 is the standard DISPID_NEWENUM. The custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator, and each element comes back as object, so cast it to
        /// FolderItemVerb.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Has the same collection shape as FolderItemVerbs, but Item and its elements are FolderItem.
    /// The members sit in the same order and have the same DispIds.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("744129E0-CBE5-11CE-8350-444553540000")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface FolderItems : System.Collections.IEnumerable {
        
        /// <summary>
        /// Read through the vtable on each access and not cached; a Filter call on FolderItems3
        /// runs against this same collection object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        int Count {
            [System.Runtime.InteropServices.DispId(1610743808)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743809)]
        object Application {
            [System.Runtime.InteropServices.DispId(1610743809)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743810)]
        object Parent {
            [System.Runtime.InteropServices.DispId(1610743810)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Returns one element as a FolderItem interface. index is marshalled as an optional
        /// VARIANT, and a null interface pointer comes back as null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743811)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        Shell32.FolderItem Item([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);

        /// <summary>
        /// foreach over FolderItems runs through this method, and the custom marshaler turns the
        /// native enumerator into IEnumerator. Each element must be cast from object to FolderItem.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Repeats every FolderItems member with new, in the same order and with the same DispIds,
    /// before InvokeVerbEx. This keeps the inherited slots first in this vtable.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("C94F0AD0-F363-11D2-A327-00C04F8EEC7F")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface FolderItems2 : Shell32.FolderItems {
        
        /// <summary>
        /// A redeclaration only; it calls the same Count member as on FolderItems.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        new int Count {
            [System.Runtime.InteropServices.DispId(1610743808)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743809)]
        new object Application {
            [System.Runtime.InteropServices.DispId(1610743809)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743810)]
        new object Parent {
            [System.Runtime.InteropServices.DispId(1610743810)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// This redeclaration must stay in the fourth position after the IDispatch slots, between
        /// Parent and GetEnumerator, to keep the order of the base interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743811)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new Shell32.FolderItem Item([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);

        [System.Runtime.InteropServices.DispId(-4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// This is the only member FolderItems2 adds. It takes the same two optional VARIANTs as
        /// FolderItem2.InvokeVerbEx but is called on the whole collection.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809344)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InvokeVerbEx([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vVerb, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vArgs);
    }

    /// <summary>
    /// DefaultMember names Verbs, which carries DispId 0 below, so the collection's default member
    /// is its verbs object rather than an indexer.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("EAA7C309-BBEC-49D5-821D-64D966CB667F")]
    [System.Reflection.DefaultMemberAttribute("Verbs")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    public interface FolderItems3 : Shell32.FolderItems2 {
        
        /// <summary>
        /// This starts the redeclaration of all FolderItems2 members in their original order, so
        /// Filter and Verbs follow them in the vtable.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        new int Count {
            [System.Runtime.InteropServices.DispId(1610743808)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743809)]
        new object Application {
            [System.Runtime.InteropServices.DispId(1610743809)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(1610743810)]
        new object Parent {
            [System.Runtime.InteropServices.DispId(1610743810)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        [System.Runtime.InteropServices.DispId(1610743811)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new Shell32.FolderItem Item([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);

        [System.Runtime.InteropServices.DispId(-4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// InvokeVerbEx is redeclared with new as well, so it keeps the slot right after
        /// GetEnumerator, as in FolderItems2.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809344)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void InvokeVerbEx([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vVerb, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object vArgs);

        /// <summary>
        /// grfFlags goes by value as an int and bstrFileSpec as a BSTR. The meaning of the flag
        /// bits is not defined in this code, and the call returns nothing, so read Count or
        /// enumerate again to see the effect.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610874880)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Filter([System.Runtime.InteropServices.In()] int grfFlags, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrFileSpec);
        
        /// <summary>
        /// DispId 0 makes Verbs the default property, as DefaultMember above declares. It returns a
        /// typed FolderItemVerbs interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        Shell32.FolderItemVerbs Verbs {
            [System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// FHidden only marks the interface as hidden in type-library browsers; binding by IID and
    /// vtable works the same as for the other interfaces.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("2D91EEA1-9932-11D2-BE86-00A0C9A83DA1")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface IFileSearchBand {

        /// <summary>
        /// Takes no arguments; its only result is success or an exception raised from the HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetFocus();

        /// <summary>
        /// The ref parameters pass pointers to a BSTR and to VARIANTs. Because each is also marked
        /// In, the marshaler copies values toward the callee only and does not write changes back
        /// to the caller's variables. bNavToResults marshals as VARIANT_BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetSearchParameters([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string pbstrSearchID, [System.Runtime.InteropServices.In()] bool bNavToResults, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object pvarScope, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object pvarQueryFile);
    }

    /// <summary>
    /// This is a hidden dual interface with one method, bound by this IID like the others.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("9BA05970-F6A8-11CF-A442-00A0C90A8F39")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface IFolderViewOC {

        /// <summary>
        /// pdisp must be an object that can provide IDispatch, such as one of the COM wrappers
        /// above. The marshaler hands over its IDispatch pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetFolderView([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pdisp);
    }

    /// <summary>
    /// This is a hidden dual interface with three methods, whose vtable slots follow the order in
    /// which they are declared.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("CE20DAB9-B353-469B-8B4D-6DBB3A7BA016")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface IMigrationWizardAuto {

        /// <summary>
        /// All three paths are passed as input BSTRs, in the order drive, files, manifest. The call
        /// returns nothing, so failure shows only as an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CreateToolDisk([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszDrivePath, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszFilesPath, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszManifestPath);

        /// <summary>
        /// pszStore is passed as a single input BSTR, and like the other calls here a failing
        /// HRESULT is thrown.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743809)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ApplySettings([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszStore);

        /// <summary>
        /// Takes no arguments; as with the other void methods here, a failing HRESULT becomes an
        /// exception.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743810)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Cancel();
    }
}
