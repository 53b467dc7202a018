/*
 * Shows one shared splash window with a message while a using block runs, and hides it when the
 * scope is disposed. The static constructor creates the form once, so every scope reuses it and
 * overwrites its message.
 */
using System;
using System.Windows.Forms;
using SplashForm = Global.SpecialForms.SplashForm;

namespace Installer {
  internal partial class SplashScope : IDisposable {
    private static readonly SplashForm splashForm;

    public static SplashForm SplashForm {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return splashForm; } }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SplashScope(String message) {
      SplashForm.Message = message;
      SplashForm.Show();
      // Pumps pending messages so the form paints before the caller's work blocks this thread.
      Application.DoEvents();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Dispose() {
      // Hides rather than disposes, keeping the shared form for later scopes.
      SplashForm.Hide();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static SplashScope() {
      splashForm = new SplashForm();
    }
  }
}
