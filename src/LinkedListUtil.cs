/*
 * Adds a predicate-based RemoveAll to LinkedList<T> that deletes matching nodes in a single pass
 * and returns how many were removed.
 */
using System;
using System.Collections.Generic;

public static class LinkedListUtil
{
    public static int RemoveAll<T>(this LinkedList<T> linkedList, Func<T, bool> predicate)
    {
        int removedCount = 0;

        LinkedListNode<T> node = linkedList.First;
        while (node != null)
        {
            // Next is read before Remove detaches the node, so the walk can continue from it.
            LinkedListNode<T> nextNode = node.Next;
            if (predicate(node.Value))
            {
                linkedList.Remove(node);
                ++removedCount;
            }

            node = nextNode;
        }

        return removedCount;
    }
}
