/*
 * Node in a selectable plugin tree where a state change is pushed down to descendants and rolled
 * up to ancestors. ChangeState is the entry point: when the state actually differs it calls
 * UpdateChildren to rewrite the subtree, optionally UpdateParent to recompute the parent chain,
 * then raises StateChanged. Nodes start loaded, so Load raises Loaded only after a subclass clears
 * IsLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation
{
    public class SimplePluginNode : IPluginNode
    {
        public SimplePluginNode(string title, bool isSelectable, PluginNodeState state = PluginNodeState.NotSelected, IPluginNode parentNode = null)
        {
            Title = title;
            IsSelectable = isSelectable;
            IsLoaded = true;
            State = state;
            ParentNode = parentNode;
            Children = new List<IPluginNode>();
            Tag = null;
            Dependencies = new List<IPluginNode>();
        }

        #region IPluginNode Members

        public string Title { get; private set; }

        public bool IsSelectable { get; set; }

        public bool IsSelected
        {
            get { return State == PluginNodeState.Selected; }
        }

        public bool IsLoaded { get; protected set; }

        public PluginNodeState State { get; set; }

        public IPluginNode ParentNode { get; set; }

        public IList<IPluginNode> Children { get; set; }

        public bool HasChildren
        {
            get { return Children != null && Children.Count > 0; }
        }

        public IList<IPluginNode> Dependencies { get; set; }

        public virtual string RemotePath { get; set; }

        public string LocalPath { get; set; }

        public object Tag { get; set; }

        public virtual void Load()
        {
            if (!IsLoaded)
            {
                IsLoaded = true;
                RaiseLoaded();
            }
        }

        public virtual void ChangeState(PluginNodeState state, bool changeChildrenAndParentState = true)
        {
            if (State != state)
            {
                // StateChanged fires only on this node; children and parents updated along the way
                // raise no event.
                UpdateChildren(state, changeChildrenAndParentState);
                if (changeChildrenAndParentState)
                {
                    UpdateParent(state);
                }

                RaiseStateChanged();
            }
        }

        public virtual IPluginNode FindChildByTitle(string title)
        {
            // Null or empty Children gives null; the comparison is ordinal and case-sensitive, and
            // the first match wins.
            return Children?.Count > 0 ? Children.FirstOrDefault(node => node.Title.Equals(title)) : null;
        }

        public virtual IPluginContext GetPluginContext()
        {
            // Walks up the parents until an override such as RootPluginNode returns a context; a
            // parentless node gives null.
            return ParentNode?.GetPluginContext();
        }

        public event Action<IPluginNode> Loaded;
        public event Action<IPluginNode> StateChanged;

        #endregion

        protected virtual void UpdateChildren(PluginNodeState state, bool processChildrenAndParent = true)
        {
            if (processChildrenAndParent)
            {
                // create dependencies state based on passed state
                PluginNodeState dependenciesState = state;
                // Children of a Selected node become SelectedParent; any other state, NotSelected
                // included, is passed down unchanged.
                switch (state)
                {
                    case PluginNodeState.Selected:
                        dependenciesState = PluginNodeState.SelectedParent;
                        break;

                    case PluginNodeState.NotSelected:
                        dependenciesState = PluginNodeState.NotSelected;
                        break;
                }

                // update children
                foreach (SimplePluginNode child in Children)
                {
                    // The recursion keeps processChildrenAndParent true, so every descendant gets
                    // the derived state; each child must be a SimplePluginNode for the foreach
                    // cast.
                    child.UpdateChildren(dependenciesState);
                }
            }

            // save state
            State = state;
        }

        /// <summary>
        /// Recomputes the parent's state from its children and repeats up to the root; a parent
        /// that is not a SimplePluginNode ends the walk.
        /// </summary>
        public virtual void UpdateParent(PluginNodeState state)
        {
            SimplePluginNode parentNode = ParentNode as SimplePluginNode;
            if (parentNode != null)
            {
                PluginNodeState unifiedChildrenState = PluginNodeState.SelectedChild;
                switch (state)
                {
                    case PluginNodeState.Selected:
                    case PluginNodeState.NotSelected:
                        // Counts siblings, this node included, that are Selected or
                        // SelectedParent, which relies on UpdateChildren having saved this node's
                        // new state first. Example: three children, two Selected and this one just
                        // Selected gives 3 of 3, so all become SelectedParent and the parent
                        // Selected; 1 of 3 leaves SelectedChild; 0 gives NotSelected.
                        int selectedChildren = parentNode.Children.Count(
                            child => child.IsSelected || child.State == PluginNodeState.SelectedParent);
                        if (selectedChildren == parentNode.Children.Count)
                        {
                            foreach (SimplePluginNode child in ParentNode.Children)
                            {
                                child.State = PluginNodeState.SelectedParent;
                            }

                            unifiedChildrenState = PluginNodeState.Selected;
                        }
                        else if (selectedChildren == 0)
                        {
                            unifiedChildrenState = PluginNodeState.NotSelected;
                        }

                        break;

                    // SelectedParent is copied straight up; any state not listed here leaves the
                    // parent SelectedChild.
                    case PluginNodeState.SelectedParent:
                        unifiedChildrenState = PluginNodeState.SelectedParent;
                        break;
                }

                parentNode.State = unifiedChildrenState;
                // Recursing with the computed state makes each ancestor reassess its own siblings
                // in turn.
                parentNode.UpdateParent(unifiedChildrenState);
            }
        }

        #region Raise events

        protected virtual void RaiseLoaded()
        {
            Loaded?.Invoke(this);
        }

        protected virtual void RaiseStateChanged()
        {
            StateChanged?.Invoke(this);
        }

        #endregion
    }
}
