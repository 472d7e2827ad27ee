/*
 * Shows a modal prompt to insert disc two, exiting once dismissed.
 */
using System.Windows.Forms;

namespace InsertDisc2
{
    class Program
    {
        static void Main(string[] args)
        {
            MessageBox.Show("Please, Insert Disc Two!", "Change Disc", MessageBoxButtons.OK);
        }
    }
}
