// The agent that the service supervises. It holds just the contract that the service's code shows:
// one line with the prefix that the service logs when it starts, and exit code 0 on a "stop" line
// on standard input, which the service treats as a requested stop.
import { createInterface } from 'node:readline';

console.log('Screen2Screen Windows CLI Host: agent started');
createInterface({ input: process.stdin }).on('line', (line) => {
  if (line.trim() === 'stop') process.exit(0);
});
