/*
 * Keeps a generic object pool of characters, where each slot's Existance flag marks it as in use.
 * Update, Draw and Count touch only the active slots. Subclasses take free slots through
 * GetUnusedFirstItem, and the pool grows by its starting size whenever none is free.
 */
using System;
using System.Collections.Generic;

namespace ObdaDor.Onryo.Engine
{
    public class CharaManager<T> where T : ObdaDor.Onryo.Chara.CharaBase, new()
    {
        public T[] Chara;

        public int Length
        {
            get
            {
                return Chara.Length;
            }
        }

        /// <summary>
        /// Read-only indexer into the current array. After a resize it refers to the new array.
        /// </summary>
        public T this[int i]
        {
            get
            {
                return Chara[i];
            }
        }

        /// <summary>
        /// Lazy sequence that checks Existance as it iterates, so items activated or cleared during
        /// enumeration affect what is returned.
        /// </summary>
        public IEnumerable<T> ActiveItem()
        {
            for (int i = 0; i < Length; i++)
            {
                if (Chara[i].Existance)
                {
                    yield return Chara[i];
                }
            }
        }

        public IEnumerable<T> NonActiveItem()
        {
            for (int i = 0; i < Length; i++)
            {
                if (!Chara[i].Existance)
                {
                    yield return Chara[i];
                }
            }
        }

        private readonly int DefaultLength;

        public CharaManager(int limit)
        {
            DefaultLength = limit;
            InitArray(limit);
        }

        private void InitArray(int size)
        {
            Chara = new T[size];
            for (int a = 0; a < size; a++)
            {
                Chara[a] = new T();
            }
        }

        public virtual void Update()
        {
            for (int a = 0; a < Length; a++)
            {
                if (Chara[a].Existance)
                {
                    Chara[a].Update();
                }
            }
        }

        public virtual void Draw()
        {
            for (int a = 0; a < Length; a++)
            {
                if (Chara[a].Existance)
                {
                    Chara[a].Draw();
                }
            }
        }

        public int Count()
        {
            int sum = 0;
            foreach (T item in Chara)
            {
                if (item.Existance)
                {
                    sum++;
                }
            }
            return sum;
        }

        int lastMade = 0;
        /// <summary>
        /// Round-robin search: first from lastMade to the end, then from 0 up to lastMade. If the
        /// pool is full it grows by DefaultLength, e.g. a full 256 becomes 512, and the rescan
        /// finds index 256. It throws only if no free slot appears even after growing.
        /// </summary>
        protected T GetUnusedFirstItem()
        {
            for (int a = lastMade; a < Chara.Length; a++)
            {
                if (!Chara[a].Existance)
                {
                    lastMade = a;
                    return Chara[a];
                }
            }
            for (int a = 0; a < lastMade; a++)
            {
                if (!Chara[a].Existance)
                {
                    lastMade = a;
                    return Chara[a];
                }
            }
            CharaOver();
            for (int a = 0; a < Chara.Length; a++)
            {
                if (!Chara[a].Existance)
                {
                    lastMade = a;
                    return Chara[a];
                }
            }
            throw new Exception("Chara Over");
        }

        public virtual void Clear()
        {
            for (int a = 0; a < Length; a++)
            {
                Chara[a].Existance = false;
            }
        }

        /// <summary>
        /// Throws away every grown slot and the items in them, and rebuilds fresh items at the
        /// original size.
        /// </summary>
        public void ResetSize()
        {
            Clear();
            InitArray(DefaultLength);
        }

        protected void CharaOver(Action react)
        {
            CharaOver();
            if (react != null)
            {
                react.Invoke();
            }
        }

        /// <summary>
        /// Grows the pool, then returns the callback's result, or null when no callback is given.
        /// </summary>
        protected U CharaOver<U>(Func<U> react) where U : class
        {
            CharaOver();
            if (react != null)
            {
                return react.Invoke();
            }
            return null;
        }

        private void CharaOver()
        {
            @_.Log("Chara Over!" + typeof(T).Name + Length);
            Resize(Length + DefaultLength);
        }

        /// <summary>
        /// Existing references are copied, so active items survive the resize. count must be at
        /// least the current length, or the copy loop throws.
        /// </summary>
        protected virtual void Resize(int count)
        {
            T[] old = Chara;
            Chara = new T[count];
            for (int a = 0; a < old.Length; a++)
            {
                Chara[a] = old[a];
            }
            for (int a = old.Length; a < count; a++)
            {
                Chara[a] = new T();
            }
        }
    }
}
