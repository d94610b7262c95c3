using FennoDor.Core.Base;
using FennoDor.Core.GameUI;
using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// A script run by ScriptAdaptor: logs each lifecycle message it receives.
    /// </summary>
    public class Lifecycle
    {
        private readonly GameObject _gameObject;

        public Lifecycle(GameObject gameObject)
        {
            _gameObject = gameObject;
        }

        private void Awake()
        {
            Debug.Log("[Hotfix] Awake " + _gameObject.name);
        }

        private void Start()
        {
            Debug.Log("[Hotfix] Start");
        }

        private void OnEnable()
        {
            Debug.Log("[Hotfix] OnEnable");
        }

        private void OnDisable()
        {
            Debug.Log("[Hotfix] OnDisable");
        }

        private void OnDestroy()
        {
            Debug.Log("[Hotfix] OnDestroy");
        }
    }

    /// <summary>
    /// A popup script that defines only Refresh; everything else comes from UIPopupBase.
    /// </summary>
    public class Popup : UIPopupBase
    {
        public override void Refresh()
        {
            Debug.Log("[Hotfix] Refresh");
        }
    }

    /// <summary>
    /// An entity script whose Init logs the object and then hands it to GameEntity.Init.
    /// </summary>
    public class HeroEntity : GameEntity
    {
        public override bool Init(GameObject go)
        {
            Debug.Log("[Hotfix] Hero " + go.name);
            return base.Init(go);
        }
    }

    /// <summary>
    /// A panel script that reads its view when it is set up and on every refresh.
    /// </summary>
    public class ScorePanel : UIPanelBase
    {
        protected override void OnInit()
        {
            Debug.Log("[Hotfix] OnInit " + GameView.name);
        }

        public override void Refresh()
        {
            Debug.Log("[Hotfix] Score " + Data + " on " + GameView.name);
        }
    }
}
