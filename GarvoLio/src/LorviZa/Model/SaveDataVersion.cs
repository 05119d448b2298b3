/*
 * Static fields, not constants; new SaveDataBase instances read CurrentVersion when they are
 * created.
 */
namespace LorviZa.Model
{
    public class SaveDataVersion
    {
        public static double CurrentVersion = 2.2d;

        public static double SupportMinVersion = 1d;
    }
}
