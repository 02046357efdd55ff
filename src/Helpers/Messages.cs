using System;

namespace DeviceCatalogDesigner.Helpers.Messages;

/// <summary>
/// Просьба к представлению показать модальный диалог для модели представления. The view that
/// is the Sender opens it and passes the result to Callback.
/// </summary>
public class ModalDialogMessage<T>
{
    public ModalDialogMessage(T viewModel, Action<bool, T> callback, object sender)
    {
        ViewModel = viewModel;
        Callback = callback;
        Sender = sender;
    }

    public T ViewModel { get; }
    public Action<bool, T> Callback { get; }
    public object Sender { get; }
}

/// <summary>
/// Просьба к представлению выбрать файл. Callback gets the file, FileNames the files when
/// Multiselect is set; either gets null on cancel.
/// </summary>
public class OpenFileDialogMessage
{
    public string Title { get; set; }
    public string Filter { get; set; }
    public string InitialDirectory { get; set; }
    public bool Multiselect { get; set; }
    public Action<string> Callback { get; set; }
    public Action<string[]> FileNames { get; set; }
}

/// <summary>
/// Просьба к представлению выбрать папку. Callback gets the folder, or null on cancel.
/// </summary>
public class FolderBrowserWndMessage
{
    public string Description { get; set; }
    public string SelectedPath { get; set; }
    public bool ShowNewFolderButton { get; set; }
    public Action<string> Callback { get; set; }
}
