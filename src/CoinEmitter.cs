/*
 * Animates a burst of coins. Each pooled coin flies up to a spread-out point, waits a random
 * moment, then flies to a target, and OnFinished runs once the last coin arrives. Awake builds the
 * pool unless Coins was filled beforehand. FlyTo starts the flights, and Reset stops them and puts
 * the coins back at the local origin.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using FennoDor.Core.Utils;

public class CoinEmitter : MonoBehaviour
{
    public int Count = 10;
    public float Duration1 = 0.6f;
    public float Duration2 = 0.6f;
    public float RandomDelay = 0.3f;
    public float Height = 100;
    public Vector2 Offset = new Vector2(100, 10);
    public Transform CoinPrefab;
    public List<Transform> Coins;

    public Action OnFinished;

    private Transform _trans;
    private int _leftCount;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        _trans = transform;
        if (Coins == null || Coins.Count == 0)
        {
            Coins = new List<Transform>();
            // Makes Count-1 hidden clones and then adds the prefab itself as the last coin, so a
            // Count of 10 gives 9 clones plus the prefab.
            for (int i = 0; i < Count-1; i++)
            {
                var coin = GameObject.Instantiate(CoinPrefab);
                _trans.AddChild(coin);
                Coins.Add(coin);
                coin.gameObject.SetActive(false);
            }
            Coins.Add(CoinPrefab);
        }
    }

    public void FlyTo(Vector3 targetPosition)
    {
        // The target is turned into this object's local space because the flights use DOLocalMove.
        Vector3 localPos = _trans.InverseTransformPoint(targetPosition);
        _leftCount = Coins.Count;
        for (int i = 0; i < Coins.Count; i++)
        {
            Transform coin = Coins[i];
            coin.gameObject.SetActive(true);

            // The sequence carries the coin as its target, so Reset can kill it by the coin.
            Sequence s = DOTween.Sequence().SetTarget(coin);
            // X spreads by index from -Offset.x toward Offset.x: with 10 coins and an Offset.x of
            // 100, coin 0 sits at -100 and coin 9 at 80. The height varies by up to Offset.y
            // either way.
            Vector3 posA = new Vector3(Mathf.Lerp(-Offset.x, Offset.x, (float)i/ Coins.Count), Height + UnityEngine.Random.Range(-Offset.y, Offset.y));
            float delay = UnityEngine.Random.Range(0, RandomDelay);

            s.Append(coin.DOLocalMove(posA, Duration1).SetEase(Ease.OutQuad))
                .AppendInterval(delay)
                .Append(coin.DOLocalMove(localPos, Duration2));
            s.onComplete = () =>
            {
                coin.gameObject.SetActive(false);
                _leftCount--;
                if(_leftCount == 0)
                {
                    OnFinished.SafeInvoke();
                }
            };
        }
    }

    public void Reset()
    {
        for (int i = 0; i < Coins.Count; i++)
        {
            // Kills each coin's flight by its target, so OnFinished is not raised for killed
            // flights, and coins stay in their current active state.
            DOTween.Kill(Coins[i]);
            Coins[i].localPosition = Vector3.zero;
        }
    }
}
