namespace Host { static class Program { static void Main(string[] args) { } } }
