/*
 * Describes a validation outcome as a message and a type. The private constructor limits creation
 * to the shared Success instance and the warning and error factories.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public class ValidationResultInfo
    {
        /// <summary>
        /// Success is the only instance ever given the Success type, so it can be compared by
        /// reference as well as by Type.
        /// </summary>
        public static readonly ValidationResultInfo Success = new ValidationResultInfo(string.Empty, ValidationResultType.Success);

        private ValidationResultInfo(string message, ValidationResultType type)
        {
            this.Message = message;
            this.Type = type;
        }

        public string Message { get; private set;}

        public ValidationResultType Type { get; private set; }

        public static ValidationResultInfo CreateWarning(string message)
        {
            return new ValidationResultInfo(message, ValidationResultType.Warning);
        }

        public static ValidationResultInfo CreateError(string message)
        {
            return new ValidationResultInfo(message, ValidationResultType.Error);
        }
    }
}
