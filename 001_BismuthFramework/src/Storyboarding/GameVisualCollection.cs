using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Storyboarding
{
    /// <summary>
    /// GameVisual과 그의 하위 GameVisual을 수집하는 컬렉션
    /// </summary>
    public class GameVisualCollection : ICollection<IGameVisual>
    {
        /// <summary>
        /// GameVisualCollection 클래스의 새 인스턴스를 초기화 합니다.
        /// </summary>
        public GameVisualCollection()
        { }

        /// <summary>
        /// GameVisualCollection 클래스의 새 인스턴스를 초기화 합니다.
        /// </summary>
        /// <param name="owner"></param>
        public GameVisualCollection(IGameVisual owner)
        {
            // The owner becomes the parent of added GameVisual children. Without an owner,
            // children get a null parent.
            _owner = owner;
        }

        /// <summary>
        /// 현재 GameVisualCollection을 소유하고 있는 객체
        /// </summary>
        private IGameVisual _owner;

        /// <summary>
        /// Z- 인덱스별로 정렬된 GameVisual 목록
        /// </summary>
        private List<IGameVisual> _items = new List<IGameVisual>();

        /// <summary>
        /// 컬렉션에 개체를 추가합니다.
        /// </summary>
        /// <param name="item"></param>
        public void Add(IGameVisual item)
        {
            // Parent tracking applies only to GameVisual. Other IGameVisual types are added
            // without the ownership check.
            var visual = item as GameVisual;
            if (visual != null)
            {
                // A visual can be in only one collection and must be removed from its old parent
                // first.
                if (visual._parent != null)
                {
                    throw new InvalidOperationException("child belongs to another GameVisual.");
                }

                visual._parent = _owner as GameVisual;
            }

            // Subscribing means a change to ZIndex re-sorts the item within this list.
            item.ZIndexChanged += this.GameVisual_ZIndexChanged;
            InternalAdd(item);
        }

        /// <summary>
        /// 컬렉션에서 특정한 개체를 제거합니다.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(IGameVisual item)
        {
            var visual = item as GameVisual;
            if (visual != null)
            {
                // Parents are compared by reference. A visual owned elsewhere throws.
                if ((object)visual._parent != (object)_owner)
                {
                    throw new InvalidOperationException("child is not in the current GameVisual.Children.");
                }

                visual._parent = null;
            }

            item.ZIndexChanged -= this.GameVisual_ZIndexChanged;
            return _items.Remove(item);
        }

        /// <summary>
        /// 컬렉션에서 모든 항목을 제거합니다.
        /// </summary>
        public void Clear()
        {
            // Each item is unparented and unsubscribed first, so later ZIndex changes on removed
            // visuals leave this list untouched.
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                var visual =  item as GameVisual;
                if (visual != null)
                {
                    visual._parent = null;
                }

                item.ZIndexChanged -= this.GameVisual_ZIndexChanged;
            }

            _items.Clear();
        }

        private void InternalAdd(IGameVisual item)
        {
            // Removing any existing entry first keeps a re-sort from creating a duplicate.
            _items.Remove(item);

            int i;
            // The item is inserted after every item with the same ZIndex, so equal items keep the
            // order they were added. Inserting 1 into [0,1,1,3] puts it at index 3.
            for (i = 0; i < _items.Count && _items[i].ZIndex <= item.ZIndex; i++)
            { }

            _items.Insert(i, item);
        }

        private void GameVisual_ZIndexChanged(object sender, EventArgs e)
        {
            // The sender must be an IGameVisual, otherwise the cast throws.
            IGameVisual item = (IGameVisual)sender;
            _items.Remove(item);
            InternalAdd(item);
        }

        /// <summary>
        /// 컬렉션에 포함된 특정한 항목을 확인합니다.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IGameVisual this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// 컬렉션에 특정한 값이 포함되어 있는지 확인합니다.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(IGameVisual item)
        {
            return _items.Contains(item);
        }

        /// <summary>
        /// 배열에 있는 컬렉션 요소를 특정 인덱스부터 전체 복사합니다.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(IGameVisual[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// 현재 컬렉션에 포함된 요소 수를 가져옵니다.
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// 컬렉션이 읽기 전용인지 여부를 나타내는 값을 가져옵니다.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// 컬렉션을 반복하는 열거자를 반환합니다.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<IGameVisual> GetEnumerator()
        {
            // This is the list's own enumerator, so adding, removing or a ZIndex re-sort during
            // enumeration throws InvalidOperationException.
            return _items.GetEnumerator();
        }

        /// <summary>
        /// 컬렉션을 반복하는 열거자를 반환합니다.
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
