/*
 * Drives FormLogin as a user would against the fixture's server. A right password must hide the
 * login window and open exactly one FormRebuild, whose closing disposes the login window. A wrong
 * password must leave the login window open with a failure message.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QualaTra.Tests
{
	public class LoginTests : IClassFixture<StandIn>
	{
		private readonly StandIn m_StandIn;

		public LoginTests(StandIn standIn)
		{
			m_StandIn = standIn;
		}

		FormLogin LogIn(string password)
		{
			FormLogin form = new FormLogin();
			form.Show();
			Helpers.Find<TextBox>(form, "textBoxServer").Text = "localhost," + m_StandIn.Port;
			Helpers.Find<TextBox>(form, "textBoxDatabase").Text = "Solviza";
			Helpers.Find<TextBox>(form, "textBoxLogin").Text = StandIn.Login;
			Helpers.Find<TextBox>(form, "textBoxPassword").Text = password;
			// PerformClick runs the whole connect check synchronously, so the outcome is settled
			// when it returns.
			Helpers.Find<Button>(form, "buttonLogin").PerformClick();
			Application.DoEvents();
			return form;
		}

		[Fact]
		public void GoodLoginOpensTheRebuildWindowWhoseClosingEndsTheProgram()
		{
			FormLogin form = LogIn(StandIn.Password);
			FormRebuild rebuild = Application.OpenForms.OfType<FormRebuild>().Single();
			Assert.False(form.Visible);
			Assert.Contains("Password=" + StandIn.Password, SolvizaDB.ConnectionString);

			rebuild.Close();
			Application.DoEvents();
			// Close disposes a shown form, so IsDisposed shows the FormClosed handler closed the
			// hidden login window.
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void WrongPasswordStaysOnTheLoginWindow()
		{
			FormLogin form = LogIn("wrong");
			try
			{
				Assert.True(form.Visible);
				Assert.Empty(Application.OpenForms.OfType<FormRebuild>());
				Assert.StartsWith("Could not connect", Helpers.Find<Label>(form, "labelStatus").Text);
			}
			finally
			{
				form.Close();
			}
		}
	}
}
