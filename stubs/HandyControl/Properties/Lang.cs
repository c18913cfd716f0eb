// Stand-in for HandyControl: Properties.Langs.Lang, the texts of the stand-in's own controls.
namespace HandyControl.Properties.Langs
{
    public class Lang
    {
        public static string Confirm => "OK";
        public static string Cancel => "Cancel";
    }
}
