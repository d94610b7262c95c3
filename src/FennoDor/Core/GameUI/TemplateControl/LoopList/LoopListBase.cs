/*
 * Virtualises a ScrollRect list: a fixed pool of item objects, about one view plus a line, stands
 * in for any number of data entries. InitControl must run first; it pins the content's anchors and
 * pivot, finds the parent ScrollRect and its Mask viewport, and fills the pool from the template.
 * UpdateData then sizes the content for the data count and numbers each pooled item from the first
 * visible index. On scroll, OnScroll finds the new first index and RefreshItems moves items from
 * one end of the linked list to the other, keeping it ordered by PositionIndex, while subclasses
 * fill each moved item in OnRefreshData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FennoDor.Core.Utils;

namespace FennoDor.Core.GameUI.TemplateControl.LoopList
{
    public abstract class LoopListBase<TItem> : MonoBehaviour where TItem : LoopListItemBase
    {
        /// <summary>
        /// 缓存Item 的初始数量
        /// </summary>
        public int CacheItemCount = -1;

        /// <summary>
        /// 每行的Item数量
        /// </summary>
        public int CountPerLine = 1;


        /// <summary>
        /// 上下左右的边距
        /// </summary>
        public RectOffset Padding;


        /// <summary>
        /// 水平间隔
        /// </summary>
        public float SpaceX;

        /// <summary>
        /// 垂直间隔
        /// </summary>
        public float SpaceY;

        private TItem _itemTemplate;

        private RectTransform _content;

        private ListDirection _direction;

        /// <summary>
        /// Pooled items ordered so First holds the lowest PositionIndex; RefreshItems relies on
        /// this order.
        /// </summary>
        private LinkedList<TItem> _itemList;


        /// 滚动组件
        private ScrollRect _scroll;

        private RectTransform _scrollRectTrans;

        private RectTransform _viewPort;

        /// <summary>
        /// 额外缓存的显示项的数量
        /// </summary>
        private int _cacheCount;


        /// <summary>
        /// 每行显示的Item的数量
        /// </summary>
        private int _countPerLine;


        /// <summary>
        /// First item index applied last; always a multiple of _countPerLine because
        /// GetFirstItemIndex rounds down to a whole line.
        /// </summary>
        private int _prevPosIndex;

        /// <summary>
        /// 总共的行数
        /// </summary>
        private int _lineCount;

        /// <summary>
        /// Scratch buffer for the items moved in one refresh; pre-filled with nulls in InitControl
        /// because RefreshItems writes it by index rather than with Add.
        /// </summary>
        private List<TItem> _freeList;

        /// <summary>
        /// Item的数量
        /// </summary>
        private int _dataCount;

        /// <summary>
        /// 当Item第一次显示或者需要刷新时的回调，可以做数据的刷新
        /// </summary>
        /// <param name="item"></param>
        protected abstract void OnRefreshData(TItem item);


        /// <summary>
        /// 获取 item 的遍历器
        /// </summary>
        public LinkedList<TItem> Items => _itemList;

        /// <summary>
        /// 在使用组件前需要对此组件进行初始化
        /// </summary>
        /// <param name="content"> 列表容器</param>
        /// <param name="itemTemplate">可Clone的项脚本 </param>
        public void InitControl(RectTransform content, TItem itemTemplate)
        {
            _itemList = new LinkedList<TItem>();
            if (Padding == null)
            {
                Padding = new RectOffset(0, 0, 0, 0);
            }

            _itemTemplate = itemTemplate;
            _content = content;

            //改变锚点可以让Item 的Width和Height属性显示初始值 
            _content.anchorMax = new Vector2(0.5f, 0.5f);
            _content.anchorMin = new Vector2(0.5f, 0.5f);
            // A top-left pivot makes content coordinates run right and down from its top-left
            // corner, which SetPositionByIndex assumes with its negative y values.
            _content.pivot = new Vector2(0, 1);

            _scroll = _content.GetComponentInParent<ScrollRect>();

            if (_scroll == null)
            {
                Debug.LogError("can't find ScrollRect Component on Content Object ");
                return;
            }


            _scroll.onValueChanged.AddListener(OnScroll);


            _scrollRectTrans = _scroll.GetComponent<RectTransform>();

            // A Mask must exist under the ScrollRect; without one this line throws.
            _viewPort = _scrollRectTrans.GetComponentInChildren<Mask>().GetComponent<RectTransform>();


            // Copied once here; later changes to CountPerLine have no effect.
            _countPerLine = CountPerLine;
            // A ScrollRect that scrolls both ways is treated as vertical.
            _direction = _scroll.vertical ? ListDirection.Vertical : ListDirection.Horizotal;
            // A CacheItemCount of zero or less, the default being -1, computes the pool size; this
            // must follow the two lines above because CalculateCacheCount reads _direction and
            // _countPerLine.
            _cacheCount = CacheItemCount <= 0 ? CalculateCacheCount() : CacheItemCount;

            // A template already under the content becomes a pool item itself, so with a pool of 8
            // only 7 clones are made.
            if (_itemTemplate.transform.IsChildOf(_content))
            {
                _itemTemplate.gameObject.SetActive(false);
                _itemList.AddLast(_itemTemplate);
            }

            int currentItemCount = _itemList.Count;
            for (var i = 0; i < _cacheCount - currentItemCount; i++)
            {
                var go = Instantiate(_itemTemplate);
                _content.AddChild(go.transform);
                go.gameObject.SetActive(false);
                _itemList.AddLast(go);
            }

            _freeList = new List<TItem>(_cacheCount);
            for (var i = 0; i < _cacheCount; i++)
            {
                _freeList.Add(null);
            }
        }

        /// <summary>
        /// 自动计算缓存的Item项数量
        /// </summary>
        /// <returns></returns>
        private int CalculateCacheCount()
        {
            // With stretched anchors sizeDelta is only the difference from the anchor rect, not
            // the full size, so the count would be off; this is logged but the count is still
            // computed.
            if (CacheItemCount <= 0)
            {
                var calculate = _scrollRectTrans.anchorMin.x != _scrollRectTrans.anchorMax.x ||
                                _scrollRectTrans.anchorMin.y != _scrollRectTrans.anchorMax.y;

                if (calculate)
                {
                    Debug.LogError(
                        "ScrollRect's layout cant be relative size. if you must use relative layout ,you need to set the CacheItemCount value,before init control");
                }
            }

            if (_direction == ListDirection.Vertical)
            {
                // Lines that fit plus one spare line: ScrollRect height 500, SpaceY 10 and item
                // height 100 give ceil(510 / 110) = 5, plus 1 is 6 lines, and at 2 per line the
                // pool holds 12 items.
                var scrollRectHeight = _scrollRectTrans.sizeDelta.y + SpaceY;
                var cellHeight = _itemTemplate.Height + SpaceY;
                return (Mathf.CeilToInt(scrollRectHeight / cellHeight) + 1) * _countPerLine;
            }
            else
            {
                var scrollRectWidth = _scrollRectTrans.sizeDelta.x + SpaceX;
                var cellWidth = _itemTemplate.Width + SpaceX;
                return (Mathf.CeilToInt(scrollRectWidth / cellWidth) + 1) * _countPerLine;
            }
        }

        private void OnScroll(Vector2 arg0)
        {
            //没有数据，返回
            if (_dataCount <= 0)
            {
                return;
            }


            var curStartIndex = GetFirstItemIndex();
            // A negative first index or one past the last line is ignored, as is an unchanged one.
            if (curStartIndex < 0 || curStartIndex / _countPerLine > _lineCount)
            {
                return;
            }

            if (curStartIndex == _prevPosIndex)
            {
                return;
            }

            RefreshItems(curStartIndex);

            _prevPosIndex = curStartIndex;
        }

        private void RefreshItems(int curStartIndex)
        {
            // The offset counts items, not lines; a jump larger than the pool moves at most the
            // whole pool.
            var offset = curStartIndex - _prevPosIndex;
            var offsetAbs = Mathf.Abs(offset);
            var freeCount = 0;
            if (offset > 0)
            {
                var count = _itemList.Count;
                for (var i = 0; i < offsetAbs; i++)
                {
                    if (i >= count)
                    {
                        break;
                    }

                    var cur = _itemList.First;
                    _freeList[freeCount++] = cur.Value;
                    _itemList.Remove(cur);
                }


                // Recycled items go after the ones kept: with a pool of 6 and one per line, moving
                // from 0 to 2 takes items 0 and 1 and sets start = 2 + 6 - 2 = 6, so they become 6
                // and 7; a jump from 0 to 20 moves all 6 and numbers them 20 to 25.
                var start = curStartIndex + _cacheCount - freeCount;
                for (var i = 0; i < freeCount; i++)
                {
                    var posindex = start + i;
                    _freeList[i].PositionIndex = posindex;
                    // Items past the data end get the new PositionIndex but keep their old data
                    // and position.
                    if (posindex < _dataCount)
                    {
                        OnRefreshData(_freeList[i]);
                        SetPositionByIndex(_freeList[i], posindex);
                    }

                    _itemList.AddLast(_freeList[i]);
                }
            }
            else
            {
                var count = _itemList.Count;
                for (var i = 0; i < offsetAbs; i++)
                {
                    if (i >= count)
                    {
                        break;
                    }

                    var cur = _itemList.Last;
                    _freeList[freeCount++] = cur.Value;
                    _itemList.Remove(cur);
                }

                // Moved items are numbered downward and each added to the front, so the smallest
                // ends up first: a pool of 6 to 11 scrolled back to 4 moves 11 and 10, numbers
                // them 5 then 4, and the list becomes 4 to 9.
                var posindex = curStartIndex + freeCount - 1;
                for (var i = 0; i < freeCount; i++, posindex--)
                {
                    _freeList[i].PositionIndex = posindex;
                    if (posindex < _dataCount)
                    {
                        OnRefreshData(_freeList[i]);
                        SetPositionByIndex(_freeList[i], posindex);
                    }

                    _itemList.AddFirst(_freeList[i]);
                }
            }
        }

        /// <summary>
        /// 根据index设置
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        private void SetPositionByIndex(TItem item, int index)
        {
            var x = index / _countPerLine;
            var y = index % _countPerLine;
            item.SetPosition(_direction == ListDirection.Horizotal
                ? new Vector2(item.Width / 2 + (item.Width + SpaceX) * x + Padding.left,
                    -item.Height / 2 - (item.Height + SpaceY) * y - Padding.top)
                : new Vector2(item.Width / 2 + (item.Width + SpaceX) * y + Padding.left,
                    -item.Height / 2 - (item.Height + SpaceY) * x - Padding.top));
        }

        /// <summary>
        /// 当前位于第几行开始
        /// 注意：这里要求Item从左上角开始排序
        /// </summary>
        /// <returns></returns>
        private int GetFirstItemIndex()
        {
            var relatedPosition = _content.GetRelatedPosition(_viewPort);

            if (_direction == ListDirection.Vertical)
            {
                return (int)((relatedPosition.y + SpaceY - Padding.top) / (_itemTemplate.Height + SpaceY)) *
                       _countPerLine;
            }
            else
            {
                return (int)((-relatedPosition.x + SpaceX - Padding.left) / (_itemTemplate.Width + SpaceX)) *
                       _countPerLine;
            }
        }

        /// <summary>
        /// 计算ContentSize
        /// </summary>
        private void CalculateContentSize()
        {
            // The span along the scroll axis is lines times cell size, minus one trailing gap,
            // plus padding: 10 items at 3 per line make 4 lines, and with Height 50, SpaceY 5 and
            // no padding the height is 4 * 55 - 5 = 215; with no items it is the padding minus one
            // gap.
            var lineCount = Mathf.CeilToInt(_dataCount / (float)_countPerLine);

            switch (_direction)
            {
                case ListDirection.Horizotal:
                    _content.sizeDelta = new Vector2(
                        (lineCount * (_itemTemplate.Width + SpaceX) - SpaceX) + Padding.left + Padding.right,
                        _countPerLine * (_itemTemplate.Height + SpaceY) - SpaceY + Padding.top + Padding.bottom);
                    break;
                case ListDirection.Vertical:
                    _content.sizeDelta =
                        new Vector2(
                            (_countPerLine * (_itemTemplate.Width + SpaceX) - SpaceX) + Padding.left + Padding.right,
                            lineCount * (_itemTemplate.Height + SpaceY) - SpaceY + Padding.top + Padding.bottom);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// 当只有Item数量发生改变而Item不发生改变时调用以更新Content数量
        /// </summary>
        /// <param name="count"></param>
        /// <param name="firstSet"></param>
        public void UpdateData(int count, bool firstSet = true)
        {
            if (_content == null || _itemList == null)
            {
                Debug.LogError("not init,please call initcontrol methods,content or itemtemplate need to set object");
                return;
            }

            _dataCount = count;

            // OnScroll checks the first index against this line count.
            _lineCount = Mathf.CeilToInt(_dataCount / (float)_countPerLine);

            CalculateContentSize();

            if (firstSet)
            {
                // Reset after the content is resized and before items are placed, so the first
                // index is read at the top-left position.
                _scroll.normalizedPosition = new Vector2(0, 1);
            }

            CalculateItemPositionAndSetData();
        }

        /// <summary>
        /// 计算每个Item的位置和数据
        /// </summary>
        private void CalculateItemPositionAndSetData()
        {
            // Numbers the pool consecutively from the first visible index in list order; items
            // outside 0 to _dataCount - 1 are hidden.
            _prevPosIndex = GetFirstItemIndex();


            //List 其实是环形的，这有一点问题就是每个Item的Index不对应数据
            int index = 0;
            foreach (var item in _itemList)
            {
                var positionIndex = _prevPosIndex + index;
                item.PositionIndex = positionIndex;
                if (positionIndex < _dataCount && positionIndex >= 0)
                {
                    OnRefreshData(item);
                    SetPositionByIndex(item, positionIndex);
                }
                else
                {
                    // Within this class items are only ever deactivated, so making a refreshed
                    // item visible is left to OnRefreshData.
                    item.gameObject.SetActive(false);
                }

                index++;
            }
        }


        /// <summary>
        /// Same steps as UpdateData, but item refreshes are spread over frames when this runs as a
        /// coroutine.
        /// </summary>
        public IEnumerator UpdateDataAsync(int count, bool firstSet = true)
        {
            if (_content == null || _itemList == null)
            {
                Debug.LogError("not init,please call initcontrol methods,content or itemtemplate need to set object");
                yield break;
            }

            _dataCount = count;

            _lineCount = Mathf.CeilToInt(_dataCount / (float)_countPerLine);

            CalculateContentSize();

            if (firstSet)
            {
                _scroll.normalizedPosition = new Vector2(0, 1);
            }

            yield return CalculateItemPositionAndSetDataAsync();
        }

        /// <summary>
        /// 计算每个Item的位置和数据  异步执行
        /// </summary>
        private IEnumerator CalculateItemPositionAndSetDataAsync()
        {
            _prevPosIndex = GetFirstItemIndex();


            //List 其实是环形的，这有一点问题就是每个Item的Index不对应数据
            int index = 0;
            foreach (var item in _itemList)
            {
                var positionIndex = _prevPosIndex + index;
                item.PositionIndex = positionIndex;
                if (positionIndex < _dataCount && positionIndex >= 0)
                {
                    OnRefreshData(item);
                    SetPositionByIndex(item, positionIndex);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }

                // One item per frame, so a pool of 12 takes 12 frames to fill.
                yield return null;
                index++;
            }
        }

        public Vector3 GetPositionByIndex(int positionIndex)
        {
            var relatedPosition = _content.GetRelatedPosition(_viewPort);

            if (_direction == ListDirection.Vertical)
            {
                var lineNumber = positionIndex / _countPerLine;
                relatedPosition.y = relatedPosition.y - lineNumber * (_itemTemplate.Height + SpaceY) - Padding.top;
            }
            else
            {
                var lineNumber = positionIndex / _countPerLine;
                relatedPosition.x = relatedPosition.x + lineNumber * (_itemTemplate.Width + SpaceX) + Padding.left;
            }

            return _content.localPosition - relatedPosition;
        }

        public void ScrollToIndex(int positionIndex)
        {
            // Moves the content directly; this method does not recycle items itself.
            _content.localPosition = GetPositionByIndex(positionIndex);
        }

        /// <summary>
        /// 根据位置索引获取Item
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TItem GetItemAt(int index)
        {
            // Linear search of the pool; returns null for an index that no pooled item holds, such
            // as one outside the pooled range.
            return _itemList.FirstOrDefault(item => item.PositionIndex == index);
        }
    }
}
