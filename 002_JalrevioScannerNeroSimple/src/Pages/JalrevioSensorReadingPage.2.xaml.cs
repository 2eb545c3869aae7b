using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.Pages
{      
    public partial class JalrevioSensorReadingPage : ContentPage
    {
    }
}
