/*
 * Contract for a node in a plugin selection tree: title, selectability, selection state, parent,
 * children, dependencies, local and remote paths and a Tag. State is read-only here and is changed
 * through ChangeState, which can spread to children and parent; Load and the two events report
 * loading and state changes.
 */
using System;
using System.Collections.Generic;
using GarneVio.Plugins.Common.Enums;

namespace GarneVio.Plugins.Common.Interfaces
{
    public interface IPluginNode
    {
        string Title { get; }

        bool IsSelectable { get; set; }

        bool IsSelected { get; }

        bool IsLoaded { get; }

        PluginNodeState State { get; }

        IPluginNode ParentNode { get; set; }

        IList<IPluginNode> Children { get; set; }

        bool HasChildren { get; }

        IList<IPluginNode> Dependencies { get; set; }

        string RemotePath { get; set; }

        string LocalPath { get; set; }

        object Tag { get; set; }

        void Load();

        void ChangeState(PluginNodeState state, bool changeChildrenAndParentState = true);

        IPluginNode FindChildByTitle(string title);

        IPluginContext GetPluginContext();

        event Action<IPluginNode> Loaded;

        event Action<IPluginNode> StateChanged;
    }
}
