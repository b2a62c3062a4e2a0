/*
 * Manager exposing Save and Load event buses that carry string-to-string dictionaries; its binding
 * setup only calls the base class.
 */
using System.Collections.Generic;
using PrimeFramework.DI;
using PrimeFramework.Event;

namespace CutTheBalloon.Edit
{
	public class Edit : BaseManager, IEdit
	{
		public EventBus<Dictionary<string, string>> Save { get; } = new EventBus<Dictionary<string, string>>();
		public EventBus<Dictionary<string, string>> Load { get; } = new EventBus<Dictionary<string, string>>();
		
		protected override void InstallBindings(ModuleInject inject)
		{
			base.InstallBindings(inject);
		}
	}
}
