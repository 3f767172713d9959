var input = new PinIn("Input", "number");
var output = new PinOut("Output", "number");

function Double() {
  var values = [];
  for (var i = 0; i < input.values.length; i++) values.push(input.values[i] * 2);
  output.SetValues(values);
}

function OnInit() {
  input.OnChange.Add(Double);
  PixelJS.Log('doubling the input');
}
