/* Stand-in for WinVerifyTrust of wintrust.dll, which Mono on Linux lacks: no file carries an
   Authenticode signature here (TRUST_E_NOSIGNATURE). */
unsigned WinVerifyTrust(void *window, void *action, void *data)
{
    return 0x800B0100u;
}
