namespace Jalmenex.STLang
{
    /* memory area, 3-bit tag at bit 29 of an address; Constant (F area, ROM) = 0x80000000 */
    public enum Area
    {
        Temp = 0,
        In = 1,
        Out = 2,
        /// <summary>
        /// 4 shifted left 29 bits gives 0x80000000, the Constant tag.
        /// </summary>
        Constant = 4
    }
}
