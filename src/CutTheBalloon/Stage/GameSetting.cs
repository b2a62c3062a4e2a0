/*
 * On every scene navigation, spawns a fresh copy of the cut controller prefab at the world origin
 * with no rotation, for as long as this object lives. The subscription ends when the object is
 * destroyed.
 */
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using UniRx;
using UnityEngine;
using System;

namespace CutTheBalloon.Stage
{
    public class GameSetting : MonoBehaviour
    {
        [SerializeField] GameObject _cutControllerPrefab;

        void Awake()
        {
            var sceneFlow = this.GetManager<SceneFlow>();
            sceneFlow.NavigationService.Navigated.AsObservable.Subscribe(state =>
            {
                Instantiate(_cutControllerPrefab, Vector3.zero, Quaternion.identity);/*プレハブを扱いたい場合はセットするのがInstantiate()*/
            }).AddTo(this);
        }
    }
}
