// Stand-in for ReactiveUI.Fody (not served): its [Reactive] attribute only; nothing is woven.
using System;

namespace ReactiveUI.Fody.Helpers
{
	/// <summary>
	/// Отметка реактивного свойства модели представления
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ReactiveAttribute : Attribute
	{
	}
}
