// Stand-in for Microsoft.Ink, the Tablet PC handwriting library, which is not available here: the
// members the handwriting canvas calls. There is no recognizer, so recognition reports ProcessFailed.
namespace Microsoft.Ink
{
    public enum RecognitionStatus
    {
        NoError = 0,
        ProcessFailed = 0x10,
    }

    public class Strokes
    {
    }

    public class Ink
    {
        public Strokes Strokes { get; } = new Strokes();

        public void Load(byte[] data)
        {
        }
    }

    public class RecognitionAlternate
    {
    }

    public class RecognitionAlternates
    {
        private readonly List<RecognitionAlternate> _items = new List<RecognitionAlternate>();

        public int Count => _items.Count;

        public RecognitionAlternate this[int index] => _items[index];
    }

    public class RecognitionResult
    {
        public RecognitionAlternates GetAlternatesFromSelection() => new RecognitionAlternates();
    }

    public class RecognizerContext : IDisposable
    {
        public Strokes Strokes { get; set; }

        public RecognitionResult Recognize(out RecognitionStatus status)
        {
            status = RecognitionStatus.ProcessFailed;
            return new RecognitionResult();
        }

        public void Dispose()
        {
        }
    }
}
