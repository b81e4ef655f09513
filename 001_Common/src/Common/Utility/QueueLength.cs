/*
 * A first-in, first-out queue that drops its oldest items once it holds more than MaxLength. Every
 * access to the inner Queue takes the same lock. Enumeration walks a copy taken under that lock,
 * so other threads can enqueue while a caller enumerates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace jalnoRo.Common
{
    /// <summary>
    /// 定长队列：超过容量时丢弃最早的元素
    /// </summary>
    public class QueueLength<T> : IEnumerable<T>
    {
        private readonly Queue<T> queue = new Queue<T>();
        private readonly object locker = new object();

        public QueueLength(int maxLength = 100)
        {
            MaxLength = maxLength;
        }

        /// <summary>
        /// 最大长度
        /// </summary>
        public int MaxLength { get; private set; }

        public int Count
        {
            get { lock (locker) { return queue.Count; } }
        }

        public void Enqueue(T item)
        {
            lock (locker)
            {
                queue.Enqueue(item);
                // This is a loop, not a single Dequeue. With MaxLength 100, the 101st item drops
                // the oldest one; with MaxLength 0 or below, each new item is dropped at once.
                while (queue.Count > MaxLength)
                {
                    queue.Dequeue();
                }
            }
        }

        /// <summary>
        /// 出队，队列为空时返回默认值
        /// </summary>
        public T Dequeue()
        {
            lock (locker)
            {
                // An empty queue returns default(T), which for value types looks the same as a
                // stored default value.
                return queue.Count > 0 ? queue.Dequeue() : default(T);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (locker)
            {
                // ToList takes a copy, so the enumeration does not see changes made after this
                // point.
                return queue.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
