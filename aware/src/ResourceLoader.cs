using System.Reflection;
using System.Text;
using com.renbeNor.aware.domainFacade;

/// <summary>
/// Shows the components the program is built from: each assembly it uses that is not part of the .NET
/// runtime, with its version and copyright.
/// </summary>
public class ResourceLoader : InfoDialog
{
	/// <summary>The public key tokens of the runtime's own assemblies.</summary>
	private static readonly string[] RuntimeTokens = { "b77a5c561934e089", "b03f5f7f11d50a3a", "31bf3856ad364e35", "cc7b13ffcd2ddd51" };

	public ResourceLoader() : base("Components", "aware " + EnvironmentFacade.AwareVersion + " is built from these components:",
		string.Empty, Describe(typeof(ResourceLoader).Assembly))
	{
	}

	/// <summary>
	/// One line for each component the assembly uses: its name, version and copyright.
	/// </summary>
	internal static string Describe(Assembly program)
	{
		StringBuilder text = new StringBuilder();

		foreach (AssemblyName name in program.GetReferencedAssemblies())
		{
			if (IsRuntime(name))
			{
				continue;
			}

			text.Append(name.Name).Append(' ').Append(name.Version);
			object[] copyright = Assembly.Load(name).GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

			if (copyright.Length > 0)
			{
				text.Append("  ").Append(((AssemblyCopyrightAttribute)copyright[0]).Copyright);
			}

			text.Append('\n');
		}

		return text.ToString();
	}

	private static bool IsRuntime(AssemblyName name)
	{
		byte[] token = name.GetPublicKeyToken();
		StringBuilder hex = new StringBuilder();

		foreach (byte b in token == null ? new byte[0] : token)
		{
			hex.Append(b.ToString("x2"));
		}

		return System.Array.IndexOf(RuntimeTokens, hex.ToString()) >= 0;
	}
}
