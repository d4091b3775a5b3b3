/*
 * Turns taps in an inventory count row into messages on the default weak-reference messenger, so
 * that subscribers act on them. Sync sends the row's ConteoCab, and the other two handlers send
 * navigation keys.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using System;
using ZenreDor.Messages;
using ZenreDor.Models;
using ZenreDor.Utils;

namespace ZenreDor.Templates
{
	public partial class InventoryCountItemTemplate : Grid
	{
		public InventoryCountItemTemplate()
		{
			InitializeComponent();
		}
		private void SyncButton_Clicked(object sender, EventArgs e)
		{
			// The cast assumes the button's binding context is a ConteoCab. Any other type throws
			// InvalidCastException.
			var inv = (ConteoCab)((Button)sender).BindingContext;
			WeakReferenceMessenger.Default.Send(new SyncInventoryCountMessage(inv));
		}
		private void EnterButton_Clicked(object sender, EventArgs e)
		{
			// The navigation key is this template's own class name, not a page name.
			WeakReferenceMessenger.Default.Send(new NavigationMessage(nameof(InventoryCountItemTemplate)));
		}
		private void Listar_Click(object sender, EventArgs e)
		{
			WeakReferenceMessenger.Default.Send(new NavigationMessage("ListarDatos"));
		}
	}
}
