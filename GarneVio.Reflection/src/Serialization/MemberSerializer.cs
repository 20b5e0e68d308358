/*
 * Saves an object's fields and properties into a tree of keys supplied by an
 * ISerializationProvider and reads them back, guided by storage attributes on classes and members.
 * SerializationManager picks a concrete serializer from the object's class storage placement, and
 * BaseSerializer then walks the members through WriteObjectMembers or ReadObjectMembers. Members
 * without a sub-path are stored inline under the current key; members with one get a child key and
 * a strategy from SerializationStrategies, which either recurses into the serializer for nested
 * objects or hands arrays and lists to the collection serializers, one child key per element. A
 * member's security key applies to it and to everything nested below it until it is popped, and
 * the reflection flags are switched per object and restored afterwards.
 */
using System;
using System.Text;
using System.Reflection;
using System.Diagnostics;

using GarneVio.Client.Shared.Text;
using GarneVio.DomainObjects.MapDrives.Encriptor;
using GarneVio.Reflection.Facade;
using GarneVio.Reflection.Convertion;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;

namespace GarneVio.Reflection.Serialization
{
    /// <summary>
    /// Holds the state shared by all recursive read and write calls: the current reflection flags
    /// with their derived binding flags, the security key in force, and the storage provider.
    /// Subclasses start a run through DoWriteObject or DoReadObject; the strategies and collection
    /// serializers call back in through the public element methods and the internal Do* methods.
    /// </summary>
    public abstract class BaseSerializer
	{
        private ReflectingMembers reflectionFlags;
        private BindingFlags bindingFlags;

        /// <summary>
        /// Key applied to inline values while the traversal is inside the member that set it; when
        /// it is null or empty, values pass through unchanged. It is replaced and restored by
        /// PushSecurityKey and PopSecurityKey.
        /// </summary>
        internal string CurrentSecurityKey;
        /// <summary>
        /// Internal so that BaseCollectionSerializer can test whether the same provider also
        /// implements IMultipleSerializationProvider.
        /// </summary>
        internal ISerializationProvider storageProvider;

        /// <summary>
        /// Setting the flags recomputes BindingFlags through ReflectionUtils.GetBindings, so the
        /// two stay in step; the member lists in WriteObjectMembers and ReadObjectMembers are
        /// fetched with these bindings.
        /// </summary>
        protected ReflectingMembers ReflectionFlags
        {
            get { return reflectionFlags; }
            set
            {
                reflectionFlags = value;
                this.bindingFlags = ReflectionUtils.GetBindings(ReflectionFlags);
            }
        }

        protected BindingFlags BindingFlags
        {
            get { return bindingFlags; }
        }

        /// <summary>
        /// The provider is not checked here; DoWriteObject and DoReadObject assert that it is
        /// non-null.
        /// </summary>
        public BaseSerializer(ISerializationProvider storageProvider)
        {
            this.storageProvider = storageProvider;
        }

        /// <summary>
        /// A member's own key replaces the current one only when it is non-empty; otherwise the
        /// inherited key stays in force. Example: with current key "A" and member key "B", the
        /// outputs are new "B" and old "A", and the current key becomes "B"; a member without a key
        /// gives an empty new key and "A" stays current. Both outputs must be handed to
        /// PopSecurityKey.
        /// </summary>
        protected virtual void PushSecurityKey(MemberInfo member, out string newSecurityKey, out string oldSecurityKey)
        {
            oldSecurityKey = this.CurrentSecurityKey;
            newSecurityKey = MemberStorageAttribute.GetMemberSecurityKey(member);
            if (!string.IsNullOrEmpty(newSecurityKey))
            {
                this.CurrentSecurityKey = newSecurityKey;
            }
        }

        /// <summary>
        /// Restores the old key only when the matching push changed it, that is when newSecurityKey
        /// is non-empty: "B" pushed over "A" goes back to "A", and a push that changed nothing is
        /// left alone. Nested keys therefore unwind in reverse order.
        /// </summary>
        protected virtual void PopSecurityKey(string newSecurityKey, string oldSecurityKey)
        {
            if (!string.IsNullOrEmpty(newSecurityKey))
            {
                this.CurrentSecurityKey = oldSecurityKey;
            }
        }

        /// <summary>
        /// All inline writes pass through here. With a current security key, the value's string
        /// form is passed through Encriptor.XOREncript with that key before the provider stores it;
        /// null values go to the provider as null without that step.
        /// </summary>
        protected virtual void WriteInlineValue(MemberInfo member, object value, SerializationKeyContainer key)
        {
            if (value != null && !string.IsNullOrEmpty(this.CurrentSecurityKey))
            {
                value = Encriptor.XOREncript(value.ToString(), this.CurrentSecurityKey);
            }

            this.storageProvider.WriteValue(member, value, key);    
        }

        /// <summary>
        /// Internal entry so the collection serializers write each element through the same
        /// key-aware path as ordinary members.
        /// </summary>
        internal void DoWriteInlineValue(MemberInfo member, object value, SerializationKeyContainer key)
        {
            this.WriteInlineValue(member, value, key);
        }

        /// <summary>
        /// Takes the conversion target from the member's declared field or property type; for any
        /// other member kind the type stays null and ReadInlineValue does no conversion. The
        /// success flag is not passed back to the caller.
        /// </summary>
        internal void DoReadInlineValue(MemberInfo member, out object value, SerializationKeyContainer key)
        {
            FieldInfo fieldInfo = member as FieldInfo;
            PropertyInfo propInfo = member as PropertyInfo;

            Type requiredType = null;
            if (fieldInfo != null)
                requiredType = fieldInfo.FieldType;
            else if (propInfo != null)
                requiredType = propInfo.PropertyType;      

            this.ReadInlineValue(member, out value, key, requiredType);
        }

        /// <summary>
        /// Returns the provider's result, and callers leave the member untouched when it is false.
        /// On success the text is first passed through Encriptor.XORDecript with the current key,
        /// mirroring WriteInlineValue, and only afterwards converted, so the conversion works on
        /// the text as it was before the write step.
        /// </summary>
        protected virtual bool ReadInlineValue(MemberInfo member, out object value, SerializationKeyContainer key, Type requiredType)
        {
            bool result = this.storageProvider.ReadValue(member, out value, key);
            if (result)
            {
                if (value != null && !string.IsNullOrEmpty(this.CurrentSecurityKey))
                {
                    value = Encriptor.XORDecript(value.ToString(), this.CurrentSecurityKey);
                }

                // An inline member whose stored value has another type is converted to the member's type.
                if (value != null && requiredType != null)
                {
                    value = ConvertationManager.Convert(value, requiredType, null, value);
                }
            }
            return result;
        }

        /// <summary>
        /// Overload used by the collection serializers, which pass the element type because for an
        /// array or list member the member's own type is the collection.
        /// </summary>
        internal bool DoReadInlineValue(MemberInfo member, out object value, SerializationKeyContainer key, Type requiredType)
        {
            return this.ReadInlineValue(member, out value, key, requiredType);
        }
        
        /// <summary>
        /// Formats the value as text before writing so the stored text of the three checked types
        /// does not depend on the current culture: DateTime uses the invariant "G" pattern, Single
        /// the en-US number format and Double the invariant format. For example 1.5f is stored as
        /// "1.5" even where the local culture would write "1,5". Other types use ToString, and null
        /// becomes an empty string.
        /// </summary>
        public virtual void WriteObjectInlineField(object instance, FieldInfo field, SerializationKeyContainer key)
        {
            object val = field.GetValue(instance);
            string textValue = string.Empty;
            if (val != null)
            {
                // Types are matched by full name, so only values that are exactly DateTime, Single
                // or Double get this formatting; a nullable holding a value boxes to its
                // underlying type and matches as well.
                string valType = val.GetType().FullName;
                if (valType.Equals("System.DateTime"))
                {
                    textValue = ((DateTime)val).ToString("G", DateTimeFormatInfo.InvariantInfo);
                }
                else if (valType.Equals("System.Single"))
                {
                    float x = (float) val;
                    System.Globalization.NumberFormatInfo nfi = new CultureInfo("en-US").NumberFormat;
                    textValue = x.ToString(nfi);
                }
                else if (valType.Equals("System.Double"))
                {
                  textValue = ((Double)val).ToString(NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    textValue = val.ToString();
                }
            }

            this.WriteInlineValue(field, textValue, key);
        }

        /// <summary>
        /// Writes a nested object's members into its own key, under the nested object's class
        /// flags. A null value writes nothing; WriteObjectFields has already deleted the sub-key in
        /// that case before reaching a strategy.
        /// </summary>
        public virtual void WriteObjectElementField(object instance, FieldInfo field, SerializationKeyContainer key)
        {
            object val = field.GetValue(instance);
            if (val == null) return;
            this.WriteObjectMembers(val, key);
        }

        /// <summary>
        /// For each field: push its security key, skip non-storable, EventHandler and auto-property
        /// backing fields, then either write inline under root or open a child key and hand the
        /// field to a strategy. The pop sits in finally, so each continue and any exception still
        /// restore the previous key.
        /// </summary>
        protected virtual void WriteObjectFields(object instance, FieldInfo[] fields, SerializationKeyContainer root)
        {
            if (instance == null) return;

            string newSecurityKey, oldSecurityKey;
            string storagePath;
            SerializationKeyContainer key;
            
            foreach (FieldInfo fieldInfo in fields)
            {
                this.PushSecurityKey(fieldInfo, out newSecurityKey, out oldSecurityKey);
                try
                {
                    if (!MemberStorageAttribute.IsMemberStorable(fieldInfo)) continue;

                    // Compared by full type name, so only fields declared exactly as
                    // System.EventHandler are skipped.
                    if (fieldInfo.FieldType.FullName == "System.EventHandler") continue;

                    // The property pass covers the value behind an auto-implemented property;
                    // skipping its backing field keeps the value from being stored a second time
                    // under the field's name when both fields and properties are reflected.
                    if (this.IsAutoPropertyField(fieldInfo)) continue;

                    // An empty sub-path means the field is written inline under the current root
                    // key; a non-empty one gives the field its own child key.
                    storagePath = MemberStorageAttribute.GetFieldStorageSubPath(instance, fieldInfo);
                    if (string.IsNullOrEmpty(storagePath))
                    {
                        this.WriteObjectInlineField(instance, fieldInfo, root);
                    }
                    else
                    {
                        // A null value removes any sub-key stored earlier, so a later read finds
                        // no key and leaves the field as it is instead of restoring earlier data.
                        if (fieldInfo.GetValue(instance) == null)
                        {
                            this.storageProvider.DeleteSubKey(root, storagePath);
                            continue;
                        }

                        // The write path passes true as the last argument; a false return skips
                        // the field without writing anything.
                        if (!this.storageProvider.OpenSubKey(root, storagePath, out key, true)) continue;

                        try
                        {
                            // The strategy chooses inline, array, list or nested-object handling
                            // from the field's declared type, and the child key is disposed
                            // afterwards even if writing throws.
                            SerializationStrategies.GetMemberStrategy(instance, fieldInfo).WriteField(this, instance, fieldInfo, key);
                        }
                        finally
                        {
                            key.Dispose();
                        }
                    }
                }
                finally
                {
                    this.PopSecurityKey(newSecurityKey, oldSecurityKey);
                }
            }
        }

        /// <summary>
        /// Property counterpart of WriteObjectInlineField; here only Single gets the en-US format,
        /// while every other value, DateTime and Double included, is written with plain ToString.
        /// </summary>
        public virtual void WriteObjectInlineProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
        {
            object val = property.GetValue(instance, null);
            string valStr;
            
            // Type.ToString gives the full type name, so this matches boxed Single values only.
            if(val != null && val.GetType().ToString() == "System.Single")
            { 
                float x = (float)val;
                System.Globalization.NumberFormatInfo nfi = new CultureInfo("en-US").NumberFormat;
                valStr = x.ToString(nfi);
            }
            else
            {
                valStr = (val != null ? val.ToString() : string.Empty);
            }

            this.WriteInlineValue(property, valStr, key);
        }

        /// <summary>
        /// Writes the members of a non-null nested property value into key; a null value writes
        /// nothing.
        /// </summary>
        public virtual void WriteObjectElementProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
        {
            object val = property.GetValue(instance, null);
            if (val == null) return;
            this.WriteObjectMembers(val, key);
        }

        /// <summary>
        /// Same flow as WriteObjectFields, except that the storable check runs before the push, so
        /// non-storable properties never change the security key, and properties have no
        /// EventHandler or backing-field filter.
        /// </summary>
        protected virtual void WriteObjectProperties(object instance, PropertyInfo[] properties, SerializationKeyContainer root)
        {
            if (instance == null) return;

            string newSecurityKey, oldSecurityKey;
            string storagePath;
            SerializationKeyContainer key;
            
            foreach (PropertyInfo propInfo in properties)
            {
                if (!MemberStorageAttribute.IsMemberStorable(propInfo)) continue;

                this.PushSecurityKey(propInfo, out newSecurityKey, out oldSecurityKey);
                try
                {
                    storagePath = MemberStorageAttribute.GetPropertyStorageSubPath(instance, propInfo);
                    if (string.IsNullOrEmpty(storagePath))
                    {
                        this.WriteObjectInlineProperty(instance, propInfo, root);
                    }
                    else
                    {
                        // As with fields, a null value deletes the child key so that nothing from
                        // an earlier write is read back.
                        if (propInfo.GetValue(instance, null) == null)
                        {
                            this.storageProvider.DeleteSubKey(root, storagePath);
                            continue;
                        }

                        if (!this.storageProvider.OpenSubKey(root, storagePath, out key, true)) continue;
                        
                        try
                        {
                            SerializationStrategies.GetMemberStrategy(instance, propInfo).WriteProperty(this, instance, propInfo, key);
                        }
                        finally
                        {
                            key.Dispose();
                        }
                    }
                }
                finally
                {
                    this.PopSecurityKey(newSecurityKey, oldSecurityKey);
                }
            }
        }

        /// <summary>
        /// Switches to the instance's own class flags for this object and restores the caller's
        /// flags in finally. The restore matters because nested objects come back here recursively:
        /// without it, after a nested field was written, the parent's property pass would use
        /// BindingFlags computed for the child's class. Fields are written before properties.
        /// </summary>
        protected virtual void WriteObjectMembers(object instance, SerializationKeyContainer root)
        {
            ReflectingMembers oldReflectionFlags = this.ReflectionFlags;
            try
            {
                this.ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(instance);
                if (((short)(this.ReflectionFlags & ReflectingMembers.Fields)) > 0)
                {
                    this.WriteObjectFields(instance, instance.GetType().GetFields(this.BindingFlags), root);
                }
                if (((short)(this.ReflectionFlags & ReflectingMembers.Properties)) > 0)
                {
                    this.WriteObjectProperties(instance, instance.GetType().GetProperties(this.BindingFlags), root);
                }                
            }
            finally
            {
                this.ReflectionFlags = oldReflectionFlags;
            }
        }

        /// <summary>
        /// Internal entry used by the collection serializers to write one non-inline element into
        /// its own key.
        /// </summary>
        internal void DoWriteObjectMembers(object instance, SerializationKeyContainer root)
        {
            this.WriteObjectMembers(instance, root);
        }
        
        /// <summary>
        /// Reads with the field's declared type as the conversion target and assigns only when the
        /// provider reports success, so a missing entry keeps the field's current value.
        /// </summary>
        public virtual void ReadObjectInlineField(object instance, FieldInfo field, SerializationKeyContainer key)
        {
            object val;
            if (this.ReadInlineValue(field, out val, key, field.FieldType))
            {
                field.SetValue(instance, val);
            }
        }

        /// <summary>
        /// Fills a nested object in place. A null field gets a new instance from the type's
        /// parameterless constructor only when CanCreateMemberInstance allows it, and that instance
        /// is assigned to the field before its members are read; otherwise the field stays null and
        /// nothing is read.
        /// </summary>
        public virtual void ReadObjectElementField(object instance, FieldInfo field, SerializationKeyContainer key)
        {
            object val = field.GetValue(instance);
            if (val == null)
            {
                if (!MemberStorageAttribute.CanCreateMemberInstance(field)) return;

                val = Activator.CreateInstance(field.FieldType);
                field.SetValue(instance, val);
            }
            this.ReadObjectMembers(val, key);
        }

        /// <summary>
        /// Property version of ReadObjectElementField, with the same create, assign, then fill
        /// order.
        /// </summary>
        public virtual void ReadObjectElementProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
        {
            object val = property.GetValue(instance, null);
            if (val == null)
            {
                if (!MemberStorageAttribute.CanCreateMemberInstance(property)) return;

                val = Activator.CreateInstance(property.PropertyType);
                property.SetValue(instance, val, null);
            }
            this.ReadObjectMembers(val, key);
        }

        /// <summary>
        /// Mirrors WriteObjectFields, but the storable and backing-field checks run before the
        /// push, and a child key that cannot be opened skips the field.
        /// </summary>
        protected virtual void ReadObjectFields(object instance, FieldInfo[] fields, SerializationKeyContainer root)
        {
            if (instance == null) return;

            string newSecurityKey, oldSecurityKey;
            string storagePath;
            SerializationKeyContainer key;
            
            foreach (FieldInfo fieldInfo in fields)
            {
                if (!MemberStorageAttribute.IsMemberStorable(fieldInfo)) continue;
                if (this.IsAutoPropertyField(fieldInfo)) continue;
                this.PushSecurityKey(fieldInfo, out newSecurityKey, out oldSecurityKey);
                try
                {
                    storagePath = MemberStorageAttribute.GetFieldStorageSubPath(instance, fieldInfo);
                    if (string.IsNullOrEmpty(storagePath))
                    {
                        this.ReadObjectInlineField(instance, fieldInfo, root);
                    }
                    else
                    {
                        // The read path passes false as the last argument; when the child key is
                        // absent, for example because it was deleted for a null value, the field
                        // keeps its value.
                        if (!this.storageProvider.OpenSubKey(root, storagePath, out key, false)) continue;
                        try
                        {
                            SerializationStrategies.GetMemberStrategy(instance, fieldInfo).ReadField(this, instance, fieldInfo, key);
                        }
                        finally
                        {
                            key.Dispose();
                        }
                    }
                }
                finally
                {
                    this.PopSecurityKey(newSecurityKey, oldSecurityKey);
                } 
            }
        }

        /// <summary>
        /// Like ReadObjectInlineField: the property's setter is called only when the provider found
        /// a value.
        /// </summary>
        public virtual void ReadObjectInlineProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
        {
            object val;
            if (this.ReadInlineValue(property, out val, key, property.PropertyType))
            {
                property.SetValue(instance, val, null);
            }
        }

        /// <summary>
        /// Same order as WriteObjectProperties: storable check, push, then an inline read under
        /// root, or a strategy read through a child key that is disposed afterwards.
        /// </summary>
        protected virtual void ReadObjectProperties(object instance, PropertyInfo[] properties, SerializationKeyContainer root)
        {
            if (instance == null) return;
            
            string newSecurityKey, oldSecurityKey;
            string storagePath;
            SerializationKeyContainer key;

            foreach (PropertyInfo propInfo in properties)
            {
                if (!MemberStorageAttribute.IsMemberStorable(propInfo)) continue;

                this.PushSecurityKey(propInfo, out newSecurityKey, out oldSecurityKey);
                try
                {
                    storagePath = MemberStorageAttribute.GetPropertyStorageSubPath(instance, propInfo);
                    if (string.IsNullOrEmpty(storagePath))
                    {
                        this.ReadObjectInlineProperty(instance, propInfo, root);
                    }
                    else
                    {
                        if (!this.storageProvider.OpenSubKey(root, storagePath, out key, false)) continue;
                        try
                        {
                            SerializationStrategies.GetMemberStrategy(instance, propInfo).ReadProperty(this, instance, propInfo, key);
                        }
                        finally
                        {
                            key.Dispose();
                        }
                    }
                }
                finally
                {
                    this.PopSecurityKey(newSecurityKey, oldSecurityKey);
                }
            }
        }

        /// <summary>
        /// Read-side twin of WriteObjectMembers: the instance's class flags apply while its fields
        /// and then its properties are read, and the caller's flags are restored in finally for the
        /// same recursion reason.
        /// </summary>
        protected virtual void ReadObjectMembers(object instance, SerializationKeyContainer root)
        {
            ReflectingMembers oldReflectionFlags = this.ReflectionFlags;
            try
            {
                this.ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(instance);
                if (((short)(this.ReflectionFlags & ReflectingMembers.Fields)) > 0)
                {
                    this.ReadObjectFields(instance, instance.GetType().GetFields(this.BindingFlags), root);                    
                }
                if (((short)(this.ReflectionFlags & ReflectingMembers.Properties)) > 0)
                {
                    this.ReadObjectProperties(instance, instance.GetType().GetProperties(this.BindingFlags), root);
                }
            }
            finally
            {
                this.ReflectionFlags = oldReflectionFlags;
            }
        }

        /// <summary>
        /// Internal entry for the collection serializers to fill a newly created element from its
        /// key.
        /// </summary>
        internal void DoReadObjectMembers(object instance, SerializationKeyContainer root)
        {
            this.ReadObjectMembers(instance, root);
        }

       
        /// <summary>
        /// Top-level write for subclasses: takes the provider's root key, sets the flags from the
        /// object's class, writes all members and disposes the root key in finally.
        /// </summary>
        protected void DoWriteObject(object obj)
        {
            Trace.Assert(obj != null, "Object to Serialize cannot be null");
            Trace.Assert(this.storageProvider != null, "Storage serialization provider cannot be null");
            
            SerializationKeyContainer rootKey = this.storageProvider.RootKey;
            this.ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(obj);

            try
            {
                this.WriteObjectMembers(obj, rootKey);
            }
            finally
            {
                // The base Dispose also disposes the wrapped key object when that object is
                // IDisposable.
                rootKey.Dispose();
            }
        }
        
        /// <summary>
        /// Top-level read: fills obj's members from the provider's root key under obj's class flags
        /// and disposes the root key afterwards. Members whose entries are missing keep the values
        /// obj already held.
        /// </summary>
        protected void DoReadObject(object obj)
        {
            Trace.Assert(obj != null, "Object to Serialize cannot be null");
            Trace.Assert(this.storageProvider != null, "Storage serialization provider cannot be null");

            SerializationKeyContainer rootKey = this.storageProvider.RootKey;

            try
            {
                this.ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(obj);
                this.ReadObjectMembers(obj, rootKey);
            }
            finally
            {
                rootKey.Dispose();
            }
        }

        /// <summary>
        /// Matches the name suffix k__BackingField, which C# uses for the hidden field of an
        /// auto-implemented property (for a property Name the field is
        /// &lt;Name&gt;k__BackingField); the comparison ignores case.
        /// </summary>
        private bool IsAutoPropertyField(FieldInfo fieldInfo)
        {
            return fieldInfo.Name.EndsWith("k__BackingField", StringComparison.OrdinalIgnoreCase);
        }
    }

    namespace Collections
    {
        /// <summary>
        /// Maps a collection member onto child keys under rootKey, one key per element. It works
        /// only when the parent's provider also implements IMultipleSerializationProvider;
        /// otherwise ReadMembers and WriteMembers return false and the member is left alone. The
        /// element type comes from ElementStorageAttribute, not from the member's declared type.
        /// </summary>
        public abstract class BaseCollectionSerializer
        {
            protected readonly SerializationKeyContainer RootKey;
            protected readonly BaseSerializer ParentSerializer;
            protected readonly IMultipleSerializationProvider StorageProvider;

            /// <summary>
            /// Builds or fills the collection from keys that are already selected; subclasses
            /// decide whether to replace the member or refill the instance it holds.
            /// </summary>
            protected abstract bool DoReadMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys);

            protected BaseCollectionSerializer(BaseSerializer parentSerializer, SerializationKeyContainer rootKey)
            {
                this.RootKey = rootKey;
                this.ParentSerializer = parentSerializer;
                this.StorageProvider = parentSerializer.storageProvider as IMultipleSerializationProvider;
            }

            /// <summary>
            /// An unresolvable element type, or object itself, returns false before any key is
            /// selected. The selected keys are disposed after DoReadMembers whether it returns or
            /// throws.
            /// </summary>
            protected virtual bool ReadMembers(object obj, MemberInfo member)
            {
                if (this.StorageProvider == null) return false;

                string strElementType = ElementStorageAttribute.GetElementType(member);
                // With throwOnError false, Type.GetType returns null for a name it cannot resolve;
                // this lookup is case-sensitive, while WriteMembers resolves the name ignoring
                // case.
                Type elementType = Type.GetType(strElementType, false);
                if (elementType == null || elementType == typeof(object)) return false;

                string storagePath = ElementStorageAttribute.GetElementStoragePath(member);
                SerializationKeyContainer[] keys;
                if (!this.StorageProvider.SelectSubKeys(this.RootKey, storagePath, out keys)) return false;

                try
                {
                    return this.DoReadMembers(obj, member, elementType, keys);
                }
                finally
                {
                    foreach (SerializationKeyContainer key in keys) key.Dispose();
                }
            }

            /// <summary>
            /// Only a member whose value is an ICollection is written; null or a non-collection
            /// returns false. CreateSubKeys is asked for collection.Count keys, so a list of 3
            /// items gets 3 keys, paired in order with the items.
            /// </summary>
            protected virtual bool WriteMembers(object obj, MemberInfo member)
            {
                if (this.StorageProvider == null) return false;

                object val;
                ReflectionUtils.GetMemberValue(member, obj, out val);
                ICollection collection = val as ICollection;
                if (collection == null) return false;

                string strElementType = ElementStorageAttribute.GetElementType(member);
                Type elementType = Type.GetType(strElementType, false, true);
                if (elementType == null || elementType == typeof(object)) return false;

                string storagePath = ElementStorageAttribute.GetElementStoragePath(member);
                SerializationKeyContainer[] keys;
                if (!this.StorageProvider.CreateSubKeys(this.RootKey, storagePath, out keys, collection.Count)) return false;
                
                try
                {
                    return this.DoWriteMembers(obj, member, elementType, keys, collection);
                }
                finally
                {
                    foreach (SerializationKeyContainer key in keys) key.Dispose();
                }
            }

            /// <summary>
            /// Walks keys and items in step and stops at the first key that has no item left.
            /// Inline elements are written as plain ToString text through the parent's
            /// WriteInlineValue, so the current security key applies; non-inline elements are
            /// written as nested objects, and a null one leaves its key empty. The method returns
            /// true unless an exception escapes.
            /// </summary>
            protected virtual bool DoWriteMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys, ICollection collection)
            {
                IEnumerator enumer = collection.GetEnumerator();
                // Reset places the enumerator before the first item, so the first MoveNext yields
                // the first element.
                enumer.Reset();

                object val;
                string txtVal;
                foreach (SerializationKeyContainer key in keys)
                {
                    if (!enumer.MoveNext()) break;

                    val = enumer.Current;
                    if (SerializationStrategies.IsInlineType(elementType))
                    {
                        txtVal = (val != null ? val.ToString() : string.Empty);
                        // The collection member, not the element, is passed as the member, so the
                        // provider gets the same MemberInfo for every element.
                        this.ParentSerializer.DoWriteInlineValue(member, txtVal, key);
                    }
                    else if (val != null)
                    {
                        this.ParentSerializer.DoWriteObjectMembers(val, key);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Arrays are rebuilt on each read: a new array of the element type, sized to the number of
        /// selected keys, replaces whatever the member held.
        /// </summary>
        internal class ArraySerializer : BaseCollectionSerializer
        {
            protected ArraySerializer(BaseSerializer parentSerializer, SerializationKeyContainer rootKey)
                : base(parentSerializer, rootKey)
            {
            }

            public static bool ReadArray(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
            {
                ArraySerializer serializer = new ArraySerializer(parentSerializer, rootKey);
                return serializer.ReadMembers(obj, member);
            }

            public static bool WriteArray(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
            {
                ArraySerializer serializer = new ArraySerializer(parentSerializer, rootKey);
                return serializer.WriteMembers(obj, member);
            }

            protected override bool DoReadMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys)
            {
                // For example, 4 selected keys with element type int give a new int[4], and
                // element i comes from key i in the order the provider returned the keys.
                Array arr = Array.CreateInstance(elementType, keys.Length);
                int i = 0;
                object element;
                foreach (SerializationKeyContainer key in keys)
                {
                    if (SerializationStrategies.IsInlineType(elementType))
                    {
                        this.ParentSerializer.DoReadInlineValue(member, out element, key, elementType);
                    }
                    else
                    {
                        // Non-inline elements need a public parameterless constructor; each is
                        // created empty and then filled from its key.
                        element = Activator.CreateInstance(elementType);
                        this.ParentSerializer.DoReadObjectMembers(element, key);
                    }
                    arr.SetValue(element, i++);
                }
                ReflectionUtils.SetMemberValue(member, obj, arr);
                return true;
            }
        }


        /// <summary>
        /// Lists are refilled in place: the member must already hold an IList, which is cleared and
        /// then receives one element per selected key; this class never creates the list itself.
        /// </summary>
        public class ListSerializer : BaseCollectionSerializer
        {
            protected ListSerializer(BaseSerializer parentSerializer, SerializationKeyContainer rootKey)
                : base(parentSerializer, rootKey)
            {
            }

            public static bool ReadList(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
            {
                ListSerializer serializer = new ListSerializer(parentSerializer, rootKey);
                return serializer.ReadMembers(obj, member);
            }

            public static bool WriteList(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
            {
                ListSerializer serializer = new ListSerializer(parentSerializer, rootKey);
                return serializer.WriteMembers(obj, member);
            }

            protected override bool DoReadMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys)
            {
                object val;
                ReflectionUtils.GetMemberValue(member, obj, out val);
                IList list = val as IList;
                // A null member value, or one that is not an IList, returns false before anything
                // is cleared.
                if (list == null) return false;
                list.Clear();

                object element;
                foreach (SerializationKeyContainer key in keys)
                {
                    if (SerializationStrategies.IsInlineType(elementType))
                    {
                        this.ParentSerializer.DoReadInlineValue(member, out element, key, elementType);
                    }
                    else
                    {
                        element = Activator.CreateInstance(elementType);
                        this.ParentSerializer.DoReadObjectMembers(element, key);
                    }
                    list.Add(element);
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Wraps a provider-specific key object so the serializer can pass keys around and release them
    /// in one way; disposing the container disposes the wrapped object when it is IDisposable and
    /// otherwise does nothing.
    /// </summary>
    public class SerializationKeyContainer: IDisposable
    {
        protected readonly object keyValue;

        /// <summary>
        /// Private, so subclasses must chain to the protected constructor that takes a key value.
        /// </summary>
        private SerializationKeyContainer()
        {
        }

        protected SerializationKeyContainer(object keyValue)
        {
            this.keyValue = keyValue;
        }

        public virtual void Dispose()
        {
            IDisposable disposable = this.keyValue as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Entry point for callers: picks a serializer from the storage placement declared on the
    /// object's class. Placements other than Registry and XmlFile match no case, and nothing is
    /// read or written.
    /// </summary>
    public class SerializationManager
    {
        private SerializationManager()
        { 
        }

        public static void ReadObject(object obj)
        {
            Trace.Assert(obj != null);

            StoragePlacement storagePlacement = ClassStorageAttribute.GetObjectStoragePlacement(obj);
            switch (storagePlacement)
            {
                case StoragePlacement.Registry:
                    {
                        Specific.RegistrySerializer.ReadObject(obj);
                        break;
                    }
                case StoragePlacement.XmlFile:
                    {
                        Specific.XmlSerializer.ReadObject(obj);
                        break;
                    }
            }
        }

        public static void WriteObject(object obj)
        {
            Trace.Assert(obj != null);

            StoragePlacement storagePlacement = ClassStorageAttribute.GetObjectStoragePlacement(obj);
            switch (storagePlacement)
            {
                case StoragePlacement.Registry:
                    {
                        Specific.RegistrySerializer.WriteObject(obj);
                        break;
                    }
                case StoragePlacement.XmlFile:
                    {
                        Specific.XmlSerializer.WriteObject(obj);
                        break;
                    }
            }
        }
    }

    #region SerializationStrategies
    /// <summary>
    /// Sorts a member by its declared type into inline, array, list or nested-object handling and
    /// returns a strategy that routes each read or write to the matching BaseSerializer or
    /// collection-serializer method.
    /// </summary>
    public class SerializationStrategies
    {
        private enum StrategyType
        {
            Default,
            Inline,
            Array,
            List
        }

        /// <summary>
        /// One class serves all four kinds by switching on the stored StrategyType; Default goes to
        /// the nested-object element methods.
        /// </summary>
        private class MemberSerializationStrategy : IMemberSerializationStrategy
        {
            private StrategyType type;

            public MemberSerializationStrategy(StrategyType type)
            {
                this.type = type;
            }

            public void ReadField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key)
            {
                switch (this.type)
                {
                    case StrategyType.Inline:
                        serializer.ReadObjectInlineField(instance, field, key);
                        break;
                    case StrategyType.Array:
                        Collections.ArraySerializer.ReadArray(serializer, instance, field, key);
                        break;
                    case StrategyType.List:
                        Collections.ListSerializer.ReadList(serializer, instance, field, key);
                        break;
                    default:
                        serializer.ReadObjectElementField(instance, field, key);
                        break;
                }
            }

            public void ReadProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key)
            {
                switch (this.type)
                {
                    case StrategyType.Inline:
                        serializer.ReadObjectInlineProperty(instance, property, key);
                        break;
                    case StrategyType.Array:
                        Collections.ArraySerializer.ReadArray(serializer, instance, property, key);
                        break;
                    case StrategyType.List:
                        Collections.ListSerializer.ReadList(serializer, instance, property, key);
                        break;
                    default:
                        serializer.ReadObjectElementProperty(instance, property, key);
                        break;
                }
            }

            public void WriteField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key)
            {
                switch (this.type)
                {
                    case StrategyType.Inline:
                        serializer.WriteObjectInlineField(instance, field, key);
                        break;
                    case StrategyType.Array:
                        Collections.ArraySerializer.WriteArray(serializer, instance, field, key);
                        break;
                    case StrategyType.List:
                        Collections.ListSerializer.WriteList(serializer, instance, field, key);
                        break;
                    default:
                        serializer.WriteObjectElementField(instance, field, key);
                        break;
                }
            }

            public void WriteProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key)
            {
                switch (this.type)
                {
                    case StrategyType.Inline:
                        serializer.WriteObjectInlineProperty(instance, property, key);
                        break;
                    case StrategyType.Array:
                        Collections.ArraySerializer.WriteArray(serializer, instance, property, key);
                        break;
                    case StrategyType.List:
                        Collections.ListSerializer.WriteList(serializer, instance, property, key);
                        break;
                    default:
                        serializer.WriteObjectElementProperty(instance, property, key);
                        break;
                }
            }
        }
        
        private SerializationStrategies()
        {
        }

        /// <summary>
        /// Value types (primitives, enums, DateTime, user structs) and string count as inline and
        /// are stored as one text value; arrays and other classes do not. ValueType itself is not
        /// its own subclass, so a member typed as ValueType is not inline.
        /// </summary>
        public static bool IsInlineType(Type type)
        {
            return type.IsSubclassOf(typeof(ValueType)) || type == typeof(string);
        }

        public static bool IsInlineMember(MemberInfo member)
        {
            FieldInfo fieldInfo = member as FieldInfo;
            PropertyInfo propInfo = member as PropertyInfo;
            if (fieldInfo != null)
            {
                return IsInlineType(fieldInfo.FieldType);
            }
            if (propInfo != null)
            {
                return IsInlineType(propInfo.PropertyType);
            }
            return false;
        }

        /// <summary>
        /// int[] matches through IsArray, and the Array type itself matches by the equality test.
        /// </summary>
        public static bool IsArrayType(Type type)
        {
            return type.IsArray || type == typeof(Array) || type.IsSubclassOf(typeof(Array));
        }

        public static bool IsArrayMember(MemberInfo member)
        {
            FieldInfo fieldInfo = member as FieldInfo;
            PropertyInfo propInfo = member as PropertyInfo;
            if (fieldInfo != null)
            {
                return IsArrayType(fieldInfo.FieldType);
            }
            if (propInfo != null)
            {
                return IsArrayType(propInfo.PropertyType);
            }
            return false;
        }

        /// <summary>
        /// Requires the non-generic IList interface, then builds a throwaway instance to accept
        /// only lists that are neither fixed-size nor read-only; List&lt;string&gt;, for example,
        /// passes.
        /// </summary>
        public static bool IsListType(Type type)
        {
            bool result = type.GetInterface(typeof(IList).FullName) != null;
            if (result)
            {
                // Needs a public parameterless constructor; Activator.CreateInstance throws for
                // types without one.
                object obj = Activator.CreateInstance(type);
                IList tmpList = obj as IList;
                result = tmpList != null && !tmpList.IsFixedSize && !tmpList.IsReadOnly;
            }
            return result;
        }

        public static bool IsListMember(MemberInfo member)
        {
            FieldInfo fieldInfo = member as FieldInfo;
            PropertyInfo propInfo = member as PropertyInfo;
            if (fieldInfo != null)
            {
                return IsListType(fieldInfo.FieldType);
            }
            if (propInfo != null)
            {
                return IsListType(propInfo.PropertyType);
            }
            return false;
        }

        /// <summary>
        /// The tests run in a fixed order: inline, then array, then list, else nested object. Array
        /// types also implement IList, so testing arrays first keeps them away from the instance
        /// creation in IsListType and sends them to ArraySerializer.
        /// </summary>
        public static IMemberSerializationStrategy GetMemberStrategy(object instance, MemberInfo member)
        {
            if (IsInlineMember(member))
            {
                return new MemberSerializationStrategy(StrategyType.Inline);
            }
            if (IsArrayMember(member))
            {
                return new MemberSerializationStrategy(StrategyType.Array);
            }
            if (IsListMember(member))
            {
                return new MemberSerializationStrategy(StrategyType.List);
            }
            return new MemberSerializationStrategy(StrategyType.Default);
        }
    }
    #endregion
}
