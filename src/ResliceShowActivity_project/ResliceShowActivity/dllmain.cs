/*
 * Exposes a method returning a fresh NovelGFCreator, the object that builds this assembly's
 * activity.
 */
using System.Windows;
using System.Windows.Controls;
using NovelGeneralCreatorNS;
using ResliceShowActivity;

namespace NovelGeneralFactoryNS
{
    public class DllMain
    {
        public INovelGeneralCreator CreateGFCreator()
        {
            return new NovelGFCreator();
        }
    }
}
