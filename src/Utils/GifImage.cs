using System.Windows.Controls;

namespace GALVAFEN.Utils
{
    // SHELL (issue 3)
    public class GifImage : Image
    {
        public GifImage(string path) { }
        public void StartAnimate() { }
        public void StopAnimate() { }
    }
}
