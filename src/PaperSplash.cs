using System;
using PrimeFramework.Utilities.Extends;
using UniRx;
using UnityEngine;

public class PaperSplash : MonoBehaviour
{
	[SerializeField] private GameObject _paperPrefab;

	private void Start()
	{
		// Spawns 15 pieces, each offset by -1..1 in x and -2..0 in y.
		Observable
			.Range(0, 15)
			.Subscribe(_ =>
			{
				var offsetX = UnityEngine.Random.Range(-1f, 1f);
				var offsetY = UnityEngine.Random.Range(-2f, 0f);
				var paper = Instantiate(_paperPrefab, transform.localPosition + Vector3.back * 5, Quaternion.identity,
					transform);
				paper.transform.AddLocalPositionX(offsetX);
				paper.transform.AddLocalPositionY(offsetY);

				var stepX = UnityEngine.Random.Range(-1.25f, 1.25f);
				var stepY = UnityEngine.Random.Range(0.5f, 1.5f);
				// Every 10 ms a piece moves one fifteenth of its random step. For example, stepY
				// 1.5 gives 0.1 up per tick. It stops when the splash is destroyed.
				Observable.Interval(TimeSpan.FromMilliseconds(10))
					.Subscribe(__ =>
					{
						paper.transform.AddLocalPositionY(stepY / 15f);
						paper.transform.AddLocalPositionX(stepX / 15f);
					}).AddTo(this);
			});
	}
}
