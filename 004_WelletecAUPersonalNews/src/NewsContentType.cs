namespace Welletec.AU.PersonalNews {
    ///<summary>
    ///Вид сообщения
    ///</summary>
    public enum NewsContentType {
        Text,
        Html,
        Link
    }
}
