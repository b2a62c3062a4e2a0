/*
 * Owns the stage and user records plus the stage asset. When bindings are installed, it attaches
 * both records to itself and then starts loading them. SaveAsObservable saves the stage record and
 * then the user record.
 */
using System;
using JetBrains.Annotations;
using PrimeFramework.DI;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Database
{
	public class UserDatabase : Database<UserDatabase>
	{
		[NotNull] public StageRecord StageRecord { get; } = new StageRecord();
		[NotNull] public UserRecord UserRecord { get; } = new UserRecord();
		private StageScriptableObject _stage;
		public StageScriptableObject Stage
		{
			get
			{
				return _stage;
			}

			set => _stage = value;
		}


		protected override void InstallBindings(ModuleInject inject)
		{
			base.InstallBindings(inject);

			StageRecord.AddTo(this);
			UserRecord.AddTo(this);
			InitialLoading();
		}

		private void InitialLoading()
		{
			// Subscribing starts each load; the emitted values are discarded.
			StageRecord.LoadAsObservable().Subscribe();
			UserRecord.LoadAsObservable().Subscribe();
		}

		public IObservable<Unit> SaveAsObservable()
		{
			// Concat subscribes to the user save only after the stage save completes.
			return Observable
				.Concat(
					StageRecord.SaveAsObservable(),
					UserRecord.SaveAsObservable()
				);
		}
	}
}
