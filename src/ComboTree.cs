/*
 * Matches a stream of actions against many action sequences at once, using a prefix tree of
 * ComboTreeNode objects and a list of tracers. Each IterateAction call starts a new tracer at the
 * root, so a combo can begin on any action, and then moves every tracer down to the child for that
 * action. A tracer that lands on a node holding profiles reports them, unless the time limit has
 * passed or the combo was denied for that tracer. Reporting a combo denies it to tracers on the
 * nodes just above, which started later, so they cannot complete it again afterwards. Inactive
 * tracers are removed at the end of each iteration.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ComboTree
{
    private readonly LinkedList<ComboTreeTracer> _tracers = new LinkedList<ComboTreeTracer>();
    private readonly ComboTreeNode _root = new ComboTreeNode();
    /// <summary>
    /// Keyed by profile Id, so adding the same profile twice is ignored.
    /// </summary>
    private readonly Dictionary<System.Guid, ComboProfile> _comboProfiles = new Dictionary<System.Guid, ComboProfile>();

    public ComboTree()
    {
        ResetTracers();
    }

    public void AddComboProfile(ComboProfile profile)
    {
        if (_comboProfiles.ContainsKey(profile.Id))
        {
            return;
        }

        _comboProfiles.Add(profile.Id, profile);
        // Walks, or creates, one child per action starting at the root. For example, actions A,B,C
        // end on the node root→A→B→C, and sequences that share a prefix share those nodes.
        ComboTreeNode lastNode = profile.ComboActions.Aggregate(_root, (current, comboAction) => current.AddNode(comboAction.Action));

        lastNode.AddComboProfile(profile);
    }

    public void Update(float deltaTime)
    {
        foreach (ComboTreeTracer comboTreeTracer in _tracers)
        {
            comboTreeTracer.Update(deltaTime);
        }
    }

    public void ResetTracers()
    {
        _tracers.Clear();
    }

    /// <summary>
    /// Takes Next before calling Remove, because removing inside a foreach would invalidate the
    /// enumerator.
    /// </summary>
    private void RemoveInanctiveTracers()
    {
        LinkedListNode<ComboTreeTracer> node = _tracers.First;
        while (node != null)
        {
            if (node.Value.IsInactive)
            {
                LinkedListNode<ComboTreeTracer> removedNode = node;
                node = node.Next;

                _tracers.Remove(removedNode);
            }
            else
            {
                node = node.Next;
            }
        }
    }

    private void DenyComboAboveNode(ComboProfile combo, ComboTreeNode node)
    {
        // Climbs at most as many parents as the combo has actions, starting above the node where
        // it completed. For example, a 3-action combo checks the parent, grandparent and
        // great-grandparent, stopping early past the root.
        int nodesToReset = combo.ComboActions.Count;
        ComboTreeNode curNode = node.Parent;
        for (int i = 0; i < nodesToReset; i++)
        {
            if (curNode == null)
            {
                break;
            }

            foreach (ComboTreeTracer tracer in _tracers.Where(x => x.Node == curNode))
            {
                tracer.DenyCombo(combo);
            }

            curNode = curNode.Parent;
        }
    }

    public ICollection<ComboProfile> IterateAction(ComboProfile.ComboAction.ActionType actionType)
    {
        HashSet<ComboProfile> executedCombos = null;

        // The new tracer is added before the loop so it also consumes this action, which lets a
        // combo start on it.
        _tracers.AddLast(new ComboTreeTracer(_root));

        for (LinkedListNode<ComboTreeTracer> node = _tracers.First; node != null; node = node.Next)
        {
            node.Value.Iterate(actionType);
        }

        // CombosOnIteration is a deferred query, so Count, the foreach and UnionWith each re-read
        // the tracer's timer and deny set.
        foreach (ComboTreeTracer comboTracer in _tracers)
        {
            IEnumerable<ComboProfile> combosOnIteration = comboTracer.CombosOnIteration;
            if (combosOnIteration == null || combosOnIteration.Count() == 0)
            {
                continue;
            }

            foreach (ComboProfile profile in combosOnIteration)
            {
                DenyComboAboveNode(profile, comboTracer.Node);
            }
            if (executedCombos == null)
            {
                executedCombos = new HashSet<ComboProfile>();
            }

            executedCombos.UnionWith(combosOnIteration);
        }

        RemoveInanctiveTracers();

        // Returns null when nothing completed, and ComboController checks for that before starting
        // its coroutine.
        return executedCombos;
    }

    public void ResetTree()
    {
        ResetTracers();
    }


    public class ComboTreeTracer
    {
        /// <summary>
        /// Seconds since this tracer was created, advanced by Update only while the tracer is
        /// active.
        /// </summary>
        private float _timer;
        private readonly HashSet<ComboProfile> _denitedCombos = new HashSet<ComboProfile>();

        public ComboTreeTracer(ComboTreeNode startNode)
        {
            Node = startNode;
            // A tracer that starts on a leaf is inactive at once. The root of an empty tree is a
            // leaf, so no tracer advances there.
            IsInactive = Node == null || Node.IsLast;
        }

        public ComboTreeNode Node { get; private set; }
        public bool IsInactive { get; private set; }
        public IEnumerable<ComboProfile> CombosOnIteration { get; private set; }

        public void DenyCombo(ComboProfile combo)
        {
            _denitedCombos.Add(combo);
        }

        public void Update(float deltaTime)
        {
            if (IsInactive)
            {
                return;
            }

            _timer += deltaTime;
        }

        public void Iterate(ComboProfile.ComboAction.ActionType actionType)
        {
            CombosOnIteration = null;

            if (IsInactive)
            {
                return;
            }

            Node = Node.GetChildNode(actionType);

            // A missing child means the sequence is broken. The tracer goes inactive and is
            // removed at the end of IterateAction.
            if (Node == null)
            {
                IsInactive = true;
                return;
            }

            // A Time under 0.001 means no limit. Otherwise the combo counts only within Time
            // seconds of the tracer's start: with Time 1.5, a timer of 1.2 passes and 1.7 fails.
            CombosOnIteration = Node.ComboProfiles.Where(x => (x.Time < 0.001f || x.Time >= _timer) && !_denitedCombos.Contains(x));
            // A leaf has no children, so the tracer stops after reporting its profiles.
            if (Node.IsLast)
            {
                IsInactive = true;
            }
        }
    }
}
