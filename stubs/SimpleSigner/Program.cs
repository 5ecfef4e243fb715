// Stand-in for the signer program that drives the signature pad, a device that can't be had here.
// It takes the PDF's path first and the shell's configured arguments after it, appends a signature
// mark to the PDF in place and exits 0; a missing file exits -20, "Document is not loaded" in the
// shell's table of exit codes.

if (args.Length == 0 || !File.Exists(args[0]))
{
    Console.Error.WriteLine("Document is not loaded");
    return -20;
}

File.AppendAllText(args[0], $"\n% Signed by the SimpleSigner stand-in at {DateTime.Now:O}\n");
return 0;
