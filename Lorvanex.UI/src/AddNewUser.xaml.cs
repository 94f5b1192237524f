using System;
using System.Linq;
using System.Windows;
namespace Lorvanex.UI
{
  /// <summary>
  /// Creates a user with a level up to the one given, the licence's level. OK stores the user
  /// through Users.CheckAndCreateUser and gives DialogResult true; refused entries show why and
  /// keep the dialog open. Cancel gives false.
  /// </summary>
  public partial class AddNewUser : Window
  {
    public AddNewUser(License.AccessLevels accessLevel)
    {
      InitializeComponent();

      cbAccessLevel.ItemsSource = Enum.GetValues(typeof(License.AccessLevels)).Cast<License.AccessLevels>().Where(level => level <= accessLevel).ToList();
      cbAccessLevel.SelectedItem = accessLevel;
    }

    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      string refusal = Users.CheckAndCreateUser(tbUserName.Text, pbPassword.Password, pbConfirmPassword.Password, (License.AccessLevels)cbAccessLevel.SelectedItem);
      if (refusal != null)
      {
        MessageBox.Show(refusal);
        return;
      }
      DialogResult = true;
    }
  }
}
