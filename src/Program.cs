/*
 * Starts the game by running the main form's message loop until it closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace StarDefender
{
	// Main class
	static class Program
	{
		[MTAThread]
        static void Main() 
		{
            Application.Run(new DefenderForm());
        }		
	}
}
