/*
 * A node in the action prefix tree. Each node stands for one action following its parent's
 * sequence and holds the combo profiles that end there. Children are searched linearly by action
 * type. AddNode reuses a matching child, so nodes built through it have at most one child per
 * action type. AttachTo and Detach keep the parent and child links in step.
 */
using System.Linq;
using System.Collections.Generic;

public class ComboTreeNode
{
    private readonly HashSet<ComboTreeNode> _children = new HashSet<ComboTreeNode>();
    private readonly HashSet<ComboProfile> _comboProfiles = new HashSet<ComboProfile>();

    public ComboTreeNode()
    {
    }

    public ComboTreeNode(ComboProfile.ComboAction.ActionType actionType)
    {
        ActionType = actionType;
    }

    public ComboTreeNode(ComboProfile.ComboAction comboAction)
    {
        ActionType = comboAction.Action;
    }

    public ComboTreeNode Parent { get; private set; }
    public ComboProfile.ComboAction.ActionType ActionType { get; private set; }
    public IEnumerable<ComboProfile> ComboProfiles { get { return _comboProfiles; } }
    /// <summary>
    /// A node without children ends every sequence through it, and the root of an empty tree counts
    /// as one.
    /// </summary>
    public bool IsLast { get { return _children.Count == 0; } }

    public ComboTreeNode AddNode(ComboProfile.ComboAction.ActionType actionType)
    {
        ComboTreeNode node = GetChildNode(actionType);
        if (node != null)
        {
            return node;
        }

        node = new ComboTreeNode(actionType);
        node.AttachTo(this);

        return node;
    }

    public void AddComboProfile(ComboProfile comboProfile)
    {
        _comboProfiles.Add(comboProfile);
    }

    public void AttachTo(ComboTreeNode parent)
    {
        // Detaching first removes this node from a previous parent's children, so the node is
        // never listed under two parents.
        Detach();
        Parent = parent;
        parent._children.Add(this);
    }

    public void Detach()
    {
        if (Parent == null)
        {
            return;
        }

        Parent._children.Remove(this);
        Parent = null;
    }

    public ComboTreeNode GetChildNode(ComboProfile.ComboAction.ActionType actionType)
    {
        // Returns null when no child has this action type, and AddNode relies on that to decide
        // whether to create one.
        return _children.FirstOrDefault(x => x.ActionType == actionType);
    }
}
