using System.Windows.Input;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// RoutedUICommands implemented by the <see cref="RadDataForm"/>.
	/// </summary>
	public static class RadDataFormCommands
	{
		/// <summary>
		/// The array is sized from the enum's member count, so adding a CommandId member grows the
		/// cache with no other change.
		/// </summary>
		private static readonly int CommandsCount = System.Enum.GetNames(typeof(CommandId)).Length;
		private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[CommandsCount];

		/// <summary>
		/// Member order fixes each command's slot in the cache, because the numeric value is used
		/// as the array index.
		/// </summary>
		private enum CommandId
		{
			MoveCurrentToFirst, MoveCurrentToLast, MoveCurrentToNext,
			MoveCurrentToPrevious, MoveCurrentToPosition, BeginEdit,
			CommitEdit, CancelEdit, AddNew, Delete
		}

		/// <summary>
		/// Gets an ICommand that adds a new item.
		/// </summary>
		public static ICommand AddNew
		{
			get
			{
				return EnsureCommand(CommandId.AddNew);
			}
		}

		/// <summary>
		/// Gets an ICommand that deletes the current item.
		/// </summary>
		public static ICommand Delete
		{
			get
			{
				return EnsureCommand(CommandId.Delete);
			}
		}

		/// <summary>
		/// Gets an ICommand that commits the editing for the current item.
		/// </summary>
		public static ICommand CommitEdit
		{
			get
			{
				return EnsureCommand(CommandId.CommitEdit);
			}
		}

		/// <summary>
		/// Gets an ICommand that cancels the editing for the current item.
		/// </summary>
		public static ICommand CancelEdit
		{
			get
			{
				return EnsureCommand(CommandId.CancelEdit);
			}
		}

		/// <summary>
		/// Gets an ICommand that moves to the first item.
		/// </summary>
		public static ICommand MoveCurrentToFirst
		{
			get
			{
				return EnsureCommand(CommandId.MoveCurrentToFirst);
			}
		}

		/// <summary>
		/// Gets an ICommand that moves to the last item.
		/// </summary>
		public static ICommand MoveCurrentToLast
		{
			get
			{
				return EnsureCommand(CommandId.MoveCurrentToLast);
			}
		}

		/// <summary>
		/// Gets an ICommand that moves to the next item.
		/// </summary>
		public static ICommand MoveCurrentToNext
		{
			get
			{
				return EnsureCommand(CommandId.MoveCurrentToNext);
			}
		}

		/// <summary>
		/// Gets an ICommand that moves to a specific position.
		/// </summary>
		public static ICommand MoveCurrentToPosition
		{
			get
			{
				return EnsureCommand(CommandId.MoveCurrentToPosition);
			}
		}

		/// <summary>
		/// Gets an ICommand that moves to the previous item.
		/// </summary>
		public static ICommand MoveCurrentToPrevious
		{
			get
			{
				return EnsureCommand(CommandId.MoveCurrentToPrevious);
			}
		}

		/// <summary>
		/// Gets an ICommand that begins edit for the current item.
		/// </summary>
		public static ICommand BeginEdit
		{
			get
			{
				return EnsureCommand(CommandId.BeginEdit);
			}
		}

		/// <summary>
		/// Creates each command lazily on first request and then always returns that same instance,
		/// so handlers bound to it keep matching.
		/// </summary>
		private static RoutedUICommand EnsureCommand(CommandId commandId)
		{
			// Locking keeps two threads from each building a command for the same slot and handing
			// out different instances.
			lock (InternalCommands.SyncRoot)
			{
				int cid = (int)commandId;

				if (InternalCommands[cid] == null)
				{
					// The enum member name becomes the command name and the owner type is this
					// class, which identifies the command in bindings.
					InternalCommands[cid] = new RoutedUICommand(GetUIText(commandId), commandId.ToString(), typeof(RadDataFormCommands));
				}

				return InternalCommands[cid];
			}
		}

		private static string GetUIText(CommandId commandId)
		{
			switch (commandId)
			{
				case CommandId.MoveCurrentToFirst:
					return "Move to first";
				case CommandId.MoveCurrentToLast:
					return "Move to last";
				case CommandId.MoveCurrentToNext:
					return "Move to next";
				case CommandId.MoveCurrentToPosition:
					return "Move to position";
				case CommandId.MoveCurrentToPrevious:
					return "Move to previous";
				case CommandId.BeginEdit:
					return "Begin edit";
				case CommandId.CommitEdit:
					return "Commit edit";
				case CommandId.CancelEdit:
					return "Cancel edit";
				case CommandId.AddNew:
					return "Add new";
				case CommandId.Delete:
					return "Delete";
			}
			// A CommandId with no case above gets an empty display text instead of failing.
			return string.Empty;
		}
	}
}
