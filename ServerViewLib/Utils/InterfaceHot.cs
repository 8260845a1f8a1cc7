/*
 * Declares command contracts for create, export, import, filter reset and delete, each pairing the
 * action with a display label and a key plus modifier combination for a shortcut.
 */
using System;
using System.Windows.Input;

namespace ServerViewLib.Utils {
    public interface ICreate {
        Boolean CanExecuteCreate();
        void ExecuteCreate();
        String CreateDisplayString { get; }
        Key CreateKey { get; }
        /// <summary>
        /// CreateKey combined with these modifiers forms the create shortcut.
        /// </summary>
        ModifierKeys CreateModifierKeys { get; }
    }

    public interface IExport {
        Boolean CanExecuteExport();
        void ExecuteExport();
        String ExportDisplayString { get; }
        Key ExportKey { get; }
        ModifierKeys ExportModifierKeys { get; }
        }
    public interface IImport {
        Boolean CanExecuteImport();
        void ExecuteImport();
        String ImportDisplayString { get; }
        Key ImportKey { get; }
        ModifierKeys ImportModifierKeys { get; }
    }
    /// <summary>
    /// Unlike the other contracts, reset declares no can-execute check, so it has no guard method
    /// here.
    /// </summary>
    public interface IResetFilter {
        void ResetFilter();
        String ResetFilterDisplayString { get; }
        Key ResetFilterKey { get; }
        ModifierKeys ResetFilterModifierKeys { get; }
    }
    public interface IDelete {
        Boolean CanExecuteDelete();
        void ExecuteDelete();
        String DeleteDisplayString { get; }
        Key DeleteKey { get; }
        ModifierKeys DeleteModifierKeys { get; }
    }
}
