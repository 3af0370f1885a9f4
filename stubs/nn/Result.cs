// Stand-in for the Nintendo SDK's nn::Result: the status that every nn call returns.
namespace nn
{
    public struct Result
    {
        private readonly int description;
        private readonly string name;

        internal Result(int description, string name)
        {
            this.description = description;
            this.name = name;
        }

        internal static Result Success
        {
            get { return new Result(0, "Success"); }
        }

        public bool IsSuccess()
        {
            return description == 0;
        }

        public override string ToString()
        {
            return "nn.Result(" + description + ": " + (name ?? "Success") + ")";
        }
    }
}
