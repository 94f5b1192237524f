using System;
using System.Linq;
using System.Windows;
namespace Lorvanex.UI
{
  /// <summary>
  /// Demo mode: picks the access level of the demo user, at most the level of the user who starts
  /// the demo. OK gives DialogResult true, Cancel false.
  /// </summary>
  public partial class ChoosePermissionsLevel : Window
  {
    public ChoosePermissionsLevel()
    {
      InitializeComponent();

      License.AccessLevels userLevel = MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel;
      cbAccessLevel.ItemsSource = Enum.GetValues(typeof(License.AccessLevels)).Cast<License.AccessLevels>().Where(level => level <= userLevel).ToList();
      cbAccessLevel.SelectedItem = userLevel;
    }

    public License.AccessLevels SelectedAccessLevel { get; private set; }

    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      SelectedAccessLevel = (License.AccessLevels)cbAccessLevel.SelectedItem;
      DialogResult = true;
    }
  }
}
