/*
 * Caches the unit's Transform and its first child Renderer in Awake, then sets the renderer's
 * sorting so that units higher on screen sort behind lower ones. The sorting methods need Awake to
 * have run first.
 */
using UnityEngine;
using FennoDor.Core.Base;

namespace FennoDor.Core.Unit
{
    /// <summary>
    /// 元素单位
    /// </summary>
    public class UnitBase : ModelViewBase
    {
        private const int UnitSortingOrder = 100;

        /// <summary>
        /// Transform
        /// </summary>
        public Transform CacheTransform { get; protected set; }

        protected override void Awake()
        {
            base.Awake();
            CacheTransform = transform;
            _render = gameObject.GetComponentInChildren<Renderer>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _render = null;
        }

        /// <summary>
        /// 更新unit的正在层
        /// </summary>
        /// <param name="layerName"></param>
        public void UpdateSortingLayer(string layerName)
        {
            _render.sortingLayerName = layerName;
            // With y = 2.37, (int)23.7 = 23 gives order 77. The cast truncates toward zero.
            _render.sortingOrder = UnitSortingOrder - (int)(CacheTransform.position.y * 10);
        }

        /// <summary>
        /// 当unit在一个公共层的情况下更新Order
        /// </summary>
        /// <param name="posY"></param>
        public void UpdateSortingOrder(float posY)
        {
            // Uses twice the scale of UpdateSortingLayer: posY = 2.37 gives (int)47.4 = 47, so the
            // order is 53.
            _render.sortingOrder = UnitSortingOrder - (int)(posY * 20);
        }

        private Renderer _render;
    }
}
