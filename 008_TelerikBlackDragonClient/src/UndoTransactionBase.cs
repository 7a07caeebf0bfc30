/*
 * Base class for undo transactions that can end only once. Commit and Cancel each check that the
 * transaction is open, run the subclass's core step, and then close it. Disposing a transaction
 * that is still open cancels it, so leaving a using block without Commit rolls the changes back.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public abstract class UndoTransactionBase : IUndoTransaction
    {
        private bool IsOpen
        {
            get;
            set;
        }

        protected UndoTransactionBase()
        {
            this.IsOpen = true;
        }

        public virtual void Commit()
        {
            this.VerifyOpened();

            try
            {
                this.CommitCore();
            }
            finally
            {
                // Closing in finally means a CommitCore that throws still ends the transaction; it
                // cannot be committed or cancelled afterwards.
                this.Close();
            }
        }

        public virtual void Cancel()
        {
            this.VerifyOpened();

            try
            {
                this.CancelCore();
            }
            finally
            {
                this.Close();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected abstract void CommitCore();

        protected abstract void CancelCore();

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.IsOpen)
            {
                this.Cancel();
            }
        }

        protected virtual void Close()
        {
            this.IsOpen = false;
        }

        /// <summary>
        /// Throws once the transaction is closed, so a second Commit or Cancel fails.
        /// </summary>
        protected void VerifyOpened()
        {
            if (!this.IsOpen)
            {
                throw new InvalidOperationException("Cannot end closed transaction");
            }
        }
    }
}
