/*
 * Named integer codes; values 12, 13 and 15 to 99 have no name.
 */
namespace GuiElements.Common
{
    public enum TreeObjModEnum
    {
        sk_None = 0,

        sk_1 = 1,
        sk_2 = 2,
        sk_3 = 3,
        sk_4 = 4,
        sk_5 = 5,
        sk_6 = 6,
        sk_7 = 7,
        sk_8 = 8,
        sk_9 = 9,
        sk_10 = 10,
        sk_11 = 11,

        sk_14 = 14,
        /// <summary>
        /// Equals sk_7, so the two cannot be told apart at run time.
        /// </summary>
        sk_emb = 7,

        sk_1_0 = 100,
        sk_1_5 = 105,
        sk_1_6 = 106
    }
}
