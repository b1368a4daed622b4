using System.Windows;

namespace AtenaStudio
{
	public partial class App : Application
	{
	}
}
