/*
 * Contract for choosing a template per binding context and announcing later template changes.
 */
using System;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile
{
	public interface IDataTemplateSelector
	{
		event EventHandler<DataTemplate> TemplateChanged;
		DataTemplate SelectTemplate(object bindingContext);
	}
}
