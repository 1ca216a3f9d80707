/*
 * Defines the application's exceptions, all of which derive from DalveLixBaseException and carry a
 * message meant for display. Most subclasses fix their text in the constructor.
 * OrdersValidationExceptions picks its text from an OrderValidationsType value, so callers pass a
 * case instead of a string.
 */
using System;

namespace DalveLix.Common.Exceptions
{
    public class DalveLixBaseException : Exception
    {
        public DalveLixBaseException(string guiMessage) : base(guiMessage)
        {
            // The same string goes to Exception.Message through the base call, so catch blocks
            // reading either property get identical text.
            GuiMessage = guiMessage;
        }

        public string GuiMessage { get; }
    }

    public class ValidationException : DalveLixBaseException
    {
        public ValidationException(string guiMessage) : base(guiMessage)
        {
        }
    }

    public enum OrderValidationsType
    {
        NoAddressSelected,
        NoTimeSelected,
        PaymentUnknown
    }

    public class OrdersValidationExceptions : DalveLixBaseException
    {
        public OrdersValidationExceptions(OrderValidationsType type) : base(GuiMessageFor(type))
        {
        }

        /// <summary>
        /// Only two cases are matched explicitly. PaymentUnknown, and any value outside the enum,
        /// falls to the default branch, so a new enum member would silently receive the payment
        /// message.
        /// </summary>
        private static string GuiMessageFor(OrderValidationsType type)
        {
            switch (type)
            {
                case OrderValidationsType.NoAddressSelected:
                    return "Seleziona un indirizzo di consegna o il ritiro in negozio.";
                case OrderValidationsType.NoTimeSelected:
                    return "Seleziona un orario di consegna.";
                default:
                    return "Seleziona una modalità di pagamento.";
            }
        }
    }

    public class NoConnectionException : DalveLixBaseException
    {
        public NoConnectionException() : base("Connessione assente.")
        {
        }
    }

    public class ResourceException : DalveLixBaseException
    {
        public ResourceException() : base("Errore di comunicazione con il server.")
        {
        }
    }

    public class LoginFailException : DalveLixBaseException
    {
        public LoginFailException() : base("Mail e/o Password errate!")
        {
        }
    }
}
