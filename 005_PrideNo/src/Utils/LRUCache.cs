using System.Collections.Generic;

namespace PrideNo.Utils;

/// <summary>
/// A cache of at most <c>capacity</c> entries; setting a new key beyond it evicts the least recently
/// used entry. Get returns default for a missing key. Thread-safe.
/// </summary>
public class LRUCache<TKey, TValue>
{
    private readonly int _capacity;
    private readonly Dictionary<TKey, LinkedListNode<(TKey Key, TValue Value)>> _map = new();
    private readonly LinkedList<(TKey Key, TValue Value)> _order = new();

    public LRUCache(int capacity)
    {
        _capacity = capacity;
    }

    public TValue Get(TKey key)
    {
        lock (_map)
        {
            if (!_map.TryGetValue(key, out var node)) return default;
            _order.Remove(node);
            _order.AddFirst(node);
            return node.Value.Value;
        }
    }

    public void Set(TKey key, TValue value)
    {
        lock (_map)
        {
            if (_map.TryGetValue(key, out var existing))
            {
                _order.Remove(existing);
            }
            else if (_map.Count >= _capacity && _order.Last != null)
            {
                _map.Remove(_order.Last.Value.Key);
                _order.RemoveLast();
            }
            _map[key] = _order.AddFirst((key, value));
        }
    }

    public void Clear()
    {
        lock (_map)
        {
            _map.Clear();
            _order.Clear();
        }
    }
}
