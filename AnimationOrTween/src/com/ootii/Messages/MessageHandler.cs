namespace com.ootii.Messages
{
    /// <summary>
    /// Defines the method signature used for message handlers
    /// </summary>
    public delegate void MessageHandler(IMessage rMessage);
}
