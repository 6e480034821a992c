/*
 * Hands out the indices 0 to count-1 in shuffled rounds and reshuffles when a round runs out. It
 * keeps the previous round's final index from opening the next round.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;

public class IndexingQueue
{
    private readonly int count;
    private Queue<int> indexQueue;

    private int last;

    public IndexingQueue(int count)
    {
        this.count = count;
        last = -1;
        Replenish();
    }

    public int GetNext()
    {
        // The queue stays null only when count is zero, so -1 means there are no indices to give.
        if (indexQueue == null)
            return -1;
        
        if (indexQueue.TryDequeue(out int dequeue))
            return dequeue;

        Replenish();

        return indexQueue.Dequeue();
    }

    private void Replenish()
    {
        if (count == 0)
            return;

        if (count == 1)
        {
            indexQueue = new Queue<int>();
            indexQueue.Enqueue(0);
            return;
        }
            
        int[] array = Enumerable.Range(0, count).ToArray();
        array.ShuffleInPlace();
        // Example with count 3: the last round ended with 2 and the new shuffle is [2,0,1], so it
        // becomes [1,0,2] and last stays 2.
        if (last == array[0])
        {
            array[0] = array[count - 1];
            array[count - 1] = last;
        }
        else
        {
            last = array[count - 1];    
        }
            
        indexQueue = new Queue<int>(array);
    }
}
