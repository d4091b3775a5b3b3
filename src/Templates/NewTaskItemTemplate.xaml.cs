using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.Models;

namespace ZenreDor.Templates;

public partial class NewTaskItemTemplate : Grid 
{
	public NewTaskItemTemplate()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Works only when the button inherits a Tarea as BindingContext from this template; any other
    /// context makes the cast throw.
    /// </summary>
    private void SyncButton_Clicked(object sender, EventArgs e)
    {
        // Obtener el BindingContext (una instancia de Tarea) correspondiente al botón que se presionó
        var tarea = (Tarea)((Button)sender).BindingContext;

        // Enviar solo el objeto 'Tarea' a través del mensaje
        WeakReferenceMessenger.Default.Send(new SyncTaskMessage(tarea));
    }

    /// <summary>
    /// Sends only the key, with no Tarea.
    /// </summary>
    private void EnterButton_Clicked(object sender, EventArgs e)
    {
        // Envía un mensaje indicando que se quiere navegar a "NewTaskItemTemplate"
        WeakReferenceMessenger.Default.Send(new NavigationMessage("NewTaskItemTemplate"));
    }
    /// <summary>
    /// Unlike the sync handler, this sends no task, so the receiver gets only the "ListarDatos" key
    /// and cannot tell which row's button was pressed.
    /// </summary>
    private void Listar_Click(object sender, EventArgs e)
    {
        // Envía un mensaje indicando que se quiere navegar a "ListarDatos"
        WeakReferenceMessenger.Default.Send(new NavigationMessage("ListarDatos"));
    }
}
