/*
 * Paints a fixed, full-viewport backdrop behind page content and animates ten leaf images drifting
 * down across it. The component takes no parameters and holds no state, so it emits the same two
 * raw markup blocks on every render: a style sheet and the layer it styles.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace PelriRa.Client.Components.Background
{
    public class BackgroundAnim : ComponentBase
    {
        /// <summary>
        /// Every list item starts 150px above the top and runs the shared keyframes for 25s unless
        /// its nth-child rule sets another duration. The last keyframe moves it 100vh + 50px down
        /// and fades it to zero opacity, so it leaves the view before looping. For example, the
        /// second item waits 2s, then falls in 12s at 10% from the left as a 20px square.
        /// </summary>
        private const string StyleMarkup = "<style>\n    .area {\n        background: #FFDE59; /* fallback for old browsers */\n        background: -webkit-linear-gradient(to right, #ffea95, #FFDE59); /* Chrome 10-25, Safari 5.1-6 */\n        background: linear-gradient(to right, #ffea95, #FFDE59); /* W3C, IE 10+/ Edge, Firefox 16+, Chrome 26+, Opera 12+, Safari 7+ */\n        width: 100%;\n        height: 100vh;\n    }\n\n    .circles {\n        position: absolute;\n        top: 0;\n        left: 0;\n        width: 100%;\n        height: 100%;\n        overflow: hidden;\n    }\n\n        .circles li {\n            position: absolute;\n            display: block;\n            list-style: none;\n            width: 20px;\n            height: 20px;\n            background: url('images/leaf.png') no-repeat center center;\n            background-size: contain;\n            animation: animate 25s linear infinite;\n            top: -150px;\n            right: 0;\n        }\n\n            .circles li:nth-child(1) {\n                left: 25%;\n                width: 80px;\n                height: 80px;\n                animation-delay: 0s;\n            }\n\n\n            .circles li:nth-child(2) {\n                left: 10%;\n                width: 20px;\n                height: 20px;\n                animation-delay: 2s;\n                animation-duration: 12s;\n            }\n\n            .circles li:nth-child(3) {\n                left: 70%;\n                width: 20px;\n                height: 20px;\n                animation-delay: 4s;\n            }\n\n            .circles li:nth-child(4) {\n                left: 40%;\n                width: 60px;\n                height: 60px;\n                animation-delay: 0s;\n                animation-duration: 18s;\n            }\n\n            .circles li:nth-child(5) {\n                left: 65%;\n                width: 20px;\n                height: 20px;\n                animation-delay: 0s;\n            }\n\n            .circles li:nth-child(6) {\n                left: 75%;\n                width: 110px;\n                height: 110px;\n                animation-delay: 3s;\n            }\n\n            .circles li:nth-child(7) {\n                left: 35%;\n                width: 150px;\n                height: 150px;\n                animation-delay: 7s;\n            }\n\n            .circles li:nth-child(8) {\n                left: 50%;\n                width: 25px;\n                height: 25px;\n                animation-delay: 15s;\n                animation-duration: 45s;\n            }\n\n            .circles li:nth-child(9) {\n                left: 20%;\n                width: 15px;\n                height: 15px;\n                animation-delay: 2s;\n                animation-duration: 35s;\n            }\n\n            .circles li:nth-child(10) {\n                left: 85%;\n                width: 150px;\n                height: 150px;\n                animation-delay: 0s;\n                animation-duration: 11s;\n            }\n\n    @keyframes animate {\n\n        0% {\n            transform: translateX(0) translateY(0) rotate(0deg);\n            opacity: 1;\n        }\n\n        25% {\n            transform: translateX(-50px) translateY(100px) rotate(90deg);\n            opacity: 1;\n        }\n\n        50% {\n            transform: translateX(-30px) translateY(300px) rotate(180deg);\n            opacity: 0.8;\n        }\n\n        75% {\n            transform: translateX(-150px) translateY(500px) rotate(270deg);\n            opacity: 0.6;\n        }\n\n        100% {\n            transform: translateX(-120px) translateY(calc(100vh + 50px)) rotate(360deg);\n            opacity: 0;\n        }\n    }\n</style>\n\n";

        /// <summary>
        /// Position fixed and z-index -1 keep this layer behind the page and still while content
        /// scrolls. Its ten items line up with the ten nth-child rules; an extra item would get
        /// only the base 20px size at right: 0, with no delay.
        /// </summary>
        private const string AreaMarkup = "<div style=\"position: fixed; top: 0; left: 0; bottom: 0; right: 0; z-index: -1\"><div class=\"area\"><ul class=\"circles\"><li></li>\n            <li></li>\n            <li></li>\n            <li></li>\n            <li></li>\n            <li></li>\n            <li></li>\n            <li></li>\n            <li></li>\n            <li></li></ul></div></div>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The style block must go out with the layer so the area and circles classes resolve;
            // AddMarkupContent inserts both strings as raw HTML rather than building the elements
            // one by one.
            builder.AddMarkupContent(0, StyleMarkup);
            builder.AddMarkupContent(1, AreaMarkup);
        }
    }
}
