namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// Messenger envelope that carries one value of type T from sender to recipients.
    /// </summary>
    public class TransferValueMessage<T>
    {
        public TransferValueMessage(T value)
        {
            TValue = value;
        }

        /// <summary>The value sent.</summary>
        public T TValue { get; }
    }
}
