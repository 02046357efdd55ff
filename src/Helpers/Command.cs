/*
 * ICommand implementations that wrap delegates. RelayCmd runs an Action behind an optional
 * Func<bool> guard, and RelayCmd<T> casts the parameter to T for both the guard and the action.
 * Each handler added to CanExecuteChanged is kept locally and is also hooked to
 * CommandManager.RequerySuggested. That way both WPF's own requery and an explicit
 * NotifyCanExecuteChanged reach it.
 */
using System;
using System.Windows.Input;

namespace DeviceCatalogDesigner.Helpers.Command;

/// <summary>
/// Команда без параметра. CanExecuteChanged follows CommandManager.RequerySuggested, so the
/// toolbar follows the tree selection; NotifyCanExecuteChanged raises only the held handlers.
/// </summary>
public class RelayCmd : ICommand
{
    private readonly Action _execute;
    private readonly Func<bool> _canExecute;
    private EventHandler _canExecuteChanged;

    public RelayCmd(Action execute, Func<bool> canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            _canExecuteChanged += value;
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            _canExecuteChanged -= value;
            CommandManager.RequerySuggested -= value;
        }
    }

    /// <summary>
    /// Without a guard the command can always execute.
    /// </summary>
    public virtual bool CanExecute(object parameter) => _canExecute == null || _canExecute();

    public virtual void Execute(object parameter) => _execute();

    public void NotifyCanExecuteChanged() => _canExecuteChanged?.Invoke(this, EventArgs.Empty);
}

/// <summary>
/// Команда с параметром типа T.
/// </summary>
public class RelayCmd<T> : RelayCmd
{
    private readonly Action<T> _execute;
    private readonly Func<T, bool> _canExecute;

    /// <summary>
    /// base(null) leaves the base delegates null. Both overrides below never call the base members,
    /// so those null delegates are never invoked.
    /// </summary>
    public RelayCmd(Action<T> execute, Func<T, bool> canExecute = null) : base(null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    /// <summary>
    /// The cast throws when parameter is not a T, and also when parameter is null and T is a value
    /// type.
    /// </summary>
    public override bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

    public override void Execute(object parameter) => _execute((T)parameter);
}
