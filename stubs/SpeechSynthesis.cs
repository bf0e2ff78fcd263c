// Replacement of System.Speech.Synthesis (SpeechSynthesizer) and System.Speech.AudioFormat
// (SpeechAudioFormatInfo, EncodingFormat: mu-law and A-law), which Mono lacks, with only the members ChildSettings uses.
// Speak hands the text on to espeak-ng (a WAV in a temp file) and to sox (the G.711 samples at the asked
// rate and channels), and writes the WAV file itself, so the backslash path is mapped by MONO_IOMAP.
using System.Diagnostics;
using System.IO;
using System.Speech.AudioFormat;
using System.Text;

namespace System.Speech.AudioFormat
{
    public enum EncodingFormat
    {
        ALaw = 6,
        ULaw = 7
    }

    public class SpeechAudioFormatInfo
    {
        internal readonly EncodingFormat efEncoding;
        internal readonly int iSamplesPerSecond, iBitsPerSample, iChannelCount, iAverageBytesPerSecond, iBlockAlign;

        public SpeechAudioFormatInfo(EncodingFormat encodingFormat, int samplesPerSecond, int bitsPerSample, int channelCount, int averageBytesPerSecond, int blockAlign, byte[] formatSpecificData)
        {
            efEncoding = encodingFormat;
            iSamplesPerSecond = samplesPerSecond;
            iBitsPerSample = bitsPerSample;
            iChannelCount = channelCount;
            iAverageBytesPerSecond = averageBytesPerSecond;
            iBlockAlign = blockAlign;
        }
    }
}

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer : IDisposable
    {
        private string sOutputPath;
        private SpeechAudioFormatInfo safiFormat;

        public void SetOutputToWaveFile(string path, SpeechAudioFormatInfo formatInfo)
        {
            sOutputPath = path;
            safiFormat = formatInfo;
        }

        public void Speak(string textToSpeak)
        {
            string sSpeechFile = Path.GetTempFileName();
            try
            {
                Process pSpeak = Process.Start(new ProcessStartInfo("espeak-ng", "--stdin -b 1 -w " + sSpeechFile) { UseShellExecute = false, RedirectStandardInput = true });
                byte[] arrText = Encoding.UTF8.GetBytes(textToSpeak);
                pSpeak.StandardInput.BaseStream.Write(arrText, 0, arrText.Length);
                pSpeak.StandardInput.Close();
                pSpeak.WaitForExit();
                string sEncoding = safiFormat.efEncoding == EncodingFormat.ULaw ? "u-law" : "a-law";
                ProcessStartInfo psiConvert = new ProcessStartInfo("sox", "-t wav " + sSpeechFile + " -t raw -e " + sEncoding + " -b " + safiFormat.iBitsPerSample + " -r " + safiFormat.iSamplesPerSecond + " -c " + safiFormat.iChannelCount + " -");
                psiConvert.UseShellExecute = false;
                psiConvert.RedirectStandardOutput = true;
                Process pConvert = Process.Start(psiConvert);
                MemoryStream msSamples = new MemoryStream();
                pConvert.StandardOutput.BaseStream.CopyTo(msSamples);
                pConvert.WaitForExit();
                if (pSpeak.ExitCode != 0 || pConvert.ExitCode != 0)
                {
                    throw new InvalidOperationException("Speech could not be made (espeak-ng " + pSpeak.ExitCode + ", sox " + pConvert.ExitCode + ").");
                }
                using (BinaryWriter bwWriter = new BinaryWriter(File.Create(sOutputPath)))
                {
                    bwWriter.Write(Encoding.ASCII.GetBytes("RIFF"));
                    bwWriter.Write((int)(38 + msSamples.Length));
                    bwWriter.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                    bwWriter.Write(18);
                    bwWriter.Write((short)safiFormat.efEncoding);
                    bwWriter.Write((short)safiFormat.iChannelCount);
                    bwWriter.Write(safiFormat.iSamplesPerSecond);
                    bwWriter.Write(safiFormat.iAverageBytesPerSecond);
                    bwWriter.Write((short)safiFormat.iBlockAlign);
                    bwWriter.Write((short)safiFormat.iBitsPerSample);
                    bwWriter.Write((short)0);
                    bwWriter.Write(Encoding.ASCII.GetBytes("data"));
                    bwWriter.Write((int)msSamples.Length);
                    msSamples.WriteTo(bwWriter.BaseStream);
                }
            }
            finally
            {
                File.Delete(sSpeechFile);
            }
        }

        public void Dispose()
        {
        }
    }
}
