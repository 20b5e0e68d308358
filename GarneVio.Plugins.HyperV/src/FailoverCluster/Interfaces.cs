/*
 * Declares read-only views of failover cluster objects: a resource with its property sets, a group
 * holding resources, a cluster holding groups, and a virtual machine group with state and online,
 * offline and move operations.
 */
using System;
using System.Collections.Generic;

namespace GarneVio.Plugins.HyperV.FailoverCluster
{
    /// <summary>
    /// A failover cluster resource (MSCluster_Resource).
    /// </summary>
    public interface IResource
    {
        String Name { get; }
        IDictionary<String, Object> Properties { get; }
        IDictionary<String, Object> SystemProperties { get; }
        IDictionary<String, Object> PrivateProperties { get; }
        IDictionary<String, Object> Qualifiers { get; }
        Object GetPropertyValue(String propertyName);
        void Reset();
    }

    public interface IResourceGroup : IResource
    {
        IList<IResource> Resources { get; }
    }

    /// <summary>
    /// A cluster is itself an IResourceGroup, so besides ResourceGroups it also exposes Resources
    /// and the IResource members.
    /// </summary>
    public interface ICluster : IResourceGroup
    {
        IList<IResourceGroup> ResourceGroups { get; }
    }

    public interface IVirtualMachine : IResourceGroup
    {
        ResourceState State { get; }
        Guid Id { get; }
        String StoreRootPath { get; }
        String OwnerNode { get; }
        /// <summary>
        /// The timeouts default to 60; their unit is not fixed by this interface.
        /// </summary>
        Boolean BringOnline(Int32 timeout = 60);
        Boolean TakeOffline(Int32 timeout = 60);
        void MoveToNewNode(String nodeName, Int32 timeout = 60);
    }

    /// <summary>
    /// MSCluster_Resource.State.
    /// </summary>
    public enum ResourceState
    {
        StateUnknown = -1,
        Inherited = 0,
        Initializing = 1,
        Online = 2,
        Offline = 3,
        Failed = 4,
        Pending = 128,
        OnlinePending = 129,
        OfflinePending = 130,
    }

    /// <summary>
    /// MSCluster_ResourceGroup.GetGroupType() result.
    /// </summary>
    public enum ResourceGroupType
    {
        Unknown = 0,
        VirtualMachine = 111,
    }
}
