/*
 * Declares the handler signature that receives a ShortcutsKeyDownArgs and returns nothing.
 */
namespace SoltaRel.Extensions.Helpers
{
    public delegate void ShortcutsKeyDownHandler(ShortcutsKeyDownArgs e);
}
