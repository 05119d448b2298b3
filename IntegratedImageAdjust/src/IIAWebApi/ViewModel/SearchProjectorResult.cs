namespace IIAWebApi.ViewModel
{
    /// <summary>Reply of sim/search: the projector and lens chosen for the request, and how well they match it.</summary>
    public class SearchProjectorResult
    {
        public ProjectorResult projector { get; set; } = new ProjectorResult();

        public LensResult lens { get; set; } = new LensResult();

        public MatchScoreResult matchScore { get; set; } = new MatchScoreResult();

        public class ProjectorResult
        {
            public string model { get; set; }

            public string brightness { get; set; }

            public string brightnessText { get; set; }

            public string technology { get; set; }

            public string resolution { get; set; }

            public string extractedResolution { get; set; }

            public string contrastRatio { get; set; }

            public string dimensions { get; set; }

            public string productImage { get; set; }
        }

        public class LensResult
        {
            public string model { get; set; }

            public string throwRatio { get; set; }

            public string focalLength { get; set; }

            public string fNumber { get; set; }

            public string weight { get; set; }

            public string productImage { get; set; }
        }

        public class MatchScoreResult
        {
            /// <summary>Projector brightness minus the requested minimum.</summary>
            public int brightnessDifference { get; set; }

            /// <summary>Distance of the lens's maximum throw ratio from the request; -1 when unknown.</summary>
            public float throwRatioProximity { get; set; }

            /// <summary>Width times height of the projector; -1 when unknown.</summary>
            public int totalPixels { get; set; }
        }
    }
}
